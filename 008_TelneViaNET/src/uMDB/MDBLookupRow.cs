/*
 * Copies one DataRow into a dictionary keyed by upper-cased column names, so string lookups ignore
 * case. Key and Value read the entries named by the owning provider's column lookup, and
 * enumeration yields only the stored values.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace TelneVia
{
	/// <summary>
	/// Summary description for MDBLookupRow.
	/// </summary>
	public class MDBLookupRow: IEnumerable
	{
		private MDBApplication							m_Application;
		private MDBLookupRows							m_Rows;
		private Dictionary<string, object>				m_Values;

		internal MDBLookupRow(MDBApplication a_Application, MDBLookupRows a_Rows, DataRow a_row)
		{
			m_Application = a_Application;
			m_Rows = a_Rows;
			m_Values = new  Dictionary<string, object>();

			foreach (DataColumn column in a_row.Table.Columns)
			{
				m_Values.Add(column.ColumnName.ToUpper(), a_row[column.ColumnName]);
			}
		}
		
		/// <summary>
		/// Found by a linear search of the parent rows.
		/// </summary>
		public int Index
		{
			get { return m_Rows.IndexOf(this); }
		}

		/// <summary>
		/// Walks the dictionary in its enumeration order and throws MDBException past the last
		/// entry.
		/// </summary>
		public object this[int a_nIndex]
		{
			get 
			{ 
				int index = 0;
				foreach (KeyValuePair<string, object> obj in m_Values)
				{
					if (index == a_nIndex)
					{
						return obj.Value;
					}
					index++;
				}

				throw new MDBException(this, "index is out of range");
			}
		}
			
		public object this[string a_sField]
		{
			get 
			{ 
				if (m_Values.ContainsKey(a_sField.ToUpper()))
				{
					return m_Values[a_sField.ToUpper()];
				}
				throw new MDBException(this, "index is out of range");
			}
		}
		
		public MDBApplication Application
		{	
			get { return m_Application; }	
		}

		public int Count
		{
			get { return m_Values.Count;}
		}
		
		public object Key
		{
			// Throws KeyNotFoundException when the loaded data has no column with the key column's
			// name.
			get { return m_Values[m_Rows.DataProvider.Column.Lookup.KeyColumnName.ToUpper()];}
		}

		public object Value
		{
			get { return m_Values[m_Rows.DataProvider.Column.Lookup.ValueColumnName.ToUpper()];}
		}
		
		public IEnumerator GetEnumerator()
		{
			return m_Values.Values.GetEnumerator();
		}
	}
}
