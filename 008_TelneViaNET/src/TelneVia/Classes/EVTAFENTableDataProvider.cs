using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace TelneVia
{
	public class EVTAFENTableDataProvider
	{
		private EVTAFENApplication m_Application;
		private DataTable m_Table;
		private EVTAFENTableRows m_Rows;
		private EVTAFENTable m_evtafenTable;

		private string m_sFilter = string.Empty;
		private string m_sOrdering = string.Empty;
		private string m_sColumnsToSelect = string.Empty;




		/// <summary>
		/// Constructor.
		/// </summary>
		public EVTAFENTableDataProvider(EVTAFENTable a_Table)
		{
			m_evtafenTable = a_Table;
			m_Table = a_Table.CoreTable;
			m_Application = a_Table.Application;
			m_Rows = new EVTAFENTableRows(m_Application, this, m_Table);
		}

		/// <summary>
		/// Applicazione - ReadOnly.
		/// </summary>
		public EVTAFENApplication Application
		{
			get
			{
				return m_Application;
			}
		}

		/// <summary>
		/// Ricarica tabella.
		/// </summary>
		public void Load()
		{
			m_evtafenTable.Fill(new DbProviderModels.GetData_Par 
			{Filter = m_sFilter, Sort = m_sOrdering, Fields = m_sColumnsToSelect.Split(',')});
			// Fill sostituisce la DataTable della tabella: righe lette da quella nuova
			m_Table = m_evtafenTable.CoreTable;
			m_Rows = new EVTAFENTableRows(m_Application, this, m_Table);
		}
		
		/// <summary>
		/// Loads table currend row filtered by key columns with the specified value for each column.
		/// </summary>
		/// <param name="rowData">dictionary containing key columns and corresponding values to filter by</param>
		/// <returns>fullfilled row or null if no row found</returns>
		public EVTAFENTableRow LoadRow(Dictionary<string, object> rowData)
		{
			EVTAFENColumns keyColumns = m_evtafenTable.GetClass().GetKeyColumns();
			string[] conditions = new string[keyColumns.Count];
			int i = 0;
			
			foreach (EVTAFENColumn keyColumn in keyColumns)
			{
				if (!rowData.ContainsKey(keyColumn.Name))
					throw new ArgumentException("Can't get value for primary key field " + keyColumn.Name);
				conditions[i] = string.Format("{0} = {1}", m_Application.DbProvider.ValidateName(keyColumn.Name), m_Application.DbProvider.ValidateValue(rowData[keyColumn.Name]));
				i++;
			}

			string filter = string.Join(" AND ", conditions);

			if (!string.IsNullOrEmpty(m_sFilter))
				filter += " AND (" + m_sFilter + ") ";

			m_evtafenTable.Fill(filter);
			m_Table = m_evtafenTable.CoreTable;
			if (m_Rows != null)
				m_Rows.Clear();
			m_Rows = new EVTAFENTableRows(m_Application, this, m_Table);

			m_Rows.Load();

			return m_Rows.Count == 0 ? null : m_Rows[0];
		}

		/// <summary>
		/// Property - ColumnsToSelect.
		/// </summary>
		public string ColumnsToSelect
		{
			get { return ( m_sColumnsToSelect ); }
			set { m_sColumnsToSelect = value; }
		}

		/// <summary>
		/// Property - Filter.
		/// Aggiunto getter e setter - 
		/// Aggiunta possibilità di inizializzare anche tramite setter (in FoSchedaManager, nel metodo DetermineQuery la property Filter viene inizializzata)
		/// </summary>
		public string Filter { get { return m_sFilter; } set { m_sFilter = value; } }
		
		/// <summary>
		/// Property - Ordering.
		/// </summary>
		public string Ordering { get { return m_sOrdering; } set { m_sOrdering = value; } }

		/// <summary>
		/// Data source - ReadOnly.
		/// </summary>
		public DataTable FilteredDataSource
		{
			get	{	return m_Table;	}
		}

		/// <summary>
		/// Rows - ReadOnly.
		/// </summary>
		public EVTAFENTableRows Rows
		{
			get	{	return m_Rows;	}
		}

		/// <summary>
		/// Columns - ReadOnly.
		/// </summary>
		public DataColumnCollection Columns
		{
			get	{	return m_Table.Columns;	}
		}
		
		/// <summary>
		/// Crea un nuovo row.
		/// </summary>
		public EVTAFENTableRow NewRow()
		{
			if (m_Table.Columns == null || m_Table.Columns.Count == 0)
				m_evtafenTable.GetColumns();
			return new EVTAFENTableRow(m_Application, m_Table, m_Table.NewRow(), m_Rows){IsNew = true};
		}

		/// <summary>
		/// Elimina righe dalla tabella.
		/// </summary>
		public void Delete(string a_sFilter)
		{
			try
			{
				string l_SQL = string.Format("delete from {0} where {1}", m_Application.DbProvider.ValidateName(m_Table.TableName), a_sFilter);
				m_Application.DbProvider.ExecuteCommand(l_SQL);
			}
			catch (Exception e)
			{
				throw new EVTAFENException(this, "delete operation error", e);
			}
		}

		/// <summary>
		/// Elimina righe dalla tabella.
		/// </summary>
		public void Delete(EVTAFENMap a_oColumnsValues)
		{
			try
			{
				m_Application.DbProvider.Delete(m_evtafenTable.Name, a_oColumnsValues);
			}
			catch (Exception e)
			{
				throw new EVTAFENException(this, "delete operation error", e);
			}
		}
		
		/// <summary>
		/// Restituisce i documenti associati ad un determinato record di una tabella.
		/// </summary>
		/// <param name="p_recordKey"></param>
		/// <returns></returns>
		public EVTAFENDocuments GetRowDocuments(string p_recordKey)
		{
			string sTable = string.Format("{0}!{1}", this.m_Table.TableName, p_recordKey);  // Concat delle chiavi come riferimento univoco da utilizzare per associare dli allegati (dms)
			int theAlias_ID = m_evtafenTable.DocumentAlias.ID;
			return new EVTAFENDocuments(m_Application, sTable, theAlias_ID);
		}
	}
}
