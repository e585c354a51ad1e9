using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelneVia
{
	/// <summary>
	/// Riga di una tabella letta tramite EVTAFENTableDataProvider: i valori impostati vengono scritti con Update().
	/// </summary>
	public class EVTAFENTableRow
	{
		private MDBApplication m_Application;
		private DataTable m_Table;
		private DataRow m_Row;
		private EVTAFENTableRows m_Rows;
		private Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private HashSet<string> m_Modified = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public EVTAFENTableRow(MDBApplication a_Application, DataTable a_Table, DataRow a_Row, EVTAFENTableRows a_Rows)
		{
			m_Application = a_Application;
			m_Table = a_Table;
			m_Row = a_Row;
			m_Rows = a_Rows;
		}

		/// <summary>
		/// Indica se la riga non è ancora nel database (Update esegue una insert).
		/// </summary>
		public bool IsNew { get; set; }

		/// <summary>
		/// Valore di un campo: quello impostato o, altrimenti, quello letto dal database.
		/// </summary>
		public object this[string a_sColumn]
		{
			get
			{
				if (m_Values.TryGetValue(a_sColumn, out object l_Value))
					return l_Value;
				return m_Table.Columns.Contains(a_sColumn) ? m_Row[a_sColumn] : null;
			}
			set
			{
				m_Values[a_sColumn] = value;
				m_Modified.Add(a_sColumn);
			}
		}

		/// <summary>
		/// Scrive i campi modificati: insert (con lettura dell'ID) se la riga è nuova, altrimenti update per chiave.
		/// </summary>
		public void Update()
		{
			if (m_Modified.Count == 0 && !IsNew)
				return;
			MDBMap l_Values = new MDBMap();
			foreach (string l_sColumn in m_Modified)
				l_Values.Add(l_sColumn, m_Values[l_sColumn] ?? DBNull.Value);
			try
			{
				if (IsNew)
				{
					int l_nID = m_Application.DbProvider.ExecuteInsert_GetIdentity(m_Table.TableName, l_Values);
					m_Values["ID"] = l_nID;
					m_Rows?.Add(this);
					IsNew = false;
				}
				else
				{
					MDBMap l_Keys = new MDBMap();
					IEnumerable<string> l_KeyColumns = m_Table.PrimaryKey.Length > 0 ? m_Table.PrimaryKey.Select(c => c.ColumnName) : new[] { "ID" };
					foreach (string l_sKey in l_KeyColumns)
						l_Keys.Add(l_sKey, m_Modified.Contains(l_sKey) ? m_Row[l_sKey] : this[l_sKey]);
					m_Application.DbProvider.UpdateFields(m_Table.TableName, l_Values, l_Keys);
				}
				m_Modified.Clear();
			}
			catch (Exception e)
			{
				throw new MDBException(this, string.Format("can't update row of table [{0}]", m_Table.TableName), e);
			}
		}
	}
}
