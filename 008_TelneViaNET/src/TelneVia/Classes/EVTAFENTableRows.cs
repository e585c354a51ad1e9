using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace TelneVia
{
	/// <summary>
	/// EVTAFENTableRows.
	/// </summary>
	public class EVTAFENTableRows : IEnumerable<EVTAFENTableRow>
	{
		private EVTAFENApplication m_Application;
		private EVTAFENTableDataProvider m_DataProvider;
		private DataTable m_Table;
		private List<EVTAFENTableRow> m_Collection;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal EVTAFENTableRows(EVTAFENApplication a_Application, EVTAFENTableDataProvider a_DataProvider, DataTable a_Table)
		{
			m_Application = a_Application;
			m_DataProvider = a_DataProvider;
			m_Table = a_Table;
			m_Collection = new List<EVTAFENTableRow>();
			// This wraps only the rows present now; rows added to the table later appear only
			// after Load.
			foreach (DataRow l_Row in m_Table.Rows)
				this.Add(new EVTAFENTableRow(m_Application, m_Table, l_Row, this));
		}

		/// <summary>
		/// Ricarica righe.
		/// </summary>
		internal void Load()
		{
			// Clearing first is what keeps a reload from appending duplicate wrappers; the list is
			// rebuilt from the table's current rows, in table order.
			this.Clear();
			foreach (DataRow l_Row in m_Table.Rows)
				this.Add(new EVTAFENTableRow(m_Application, m_Table, l_Row, this));
		}

		/// <summary>
		/// Pulisce collection.
		/// </summary>
		internal void Clear()
		{
			m_Collection.Clear();
		}

		/// <summary>
		/// Aggiunge elemento alla collection.
		/// </summary>
		internal void Add(EVTAFENTableRow a_Row)
		{
			m_Collection.Add(a_Row);
		}

		/// <summary>
		/// Rimuove elemento dalla collection.
		/// </summary>
		internal void Remove(EVTAFENTableRow a_Row)
		{
			// Removes only the first match and does nothing if the row is absent.
			m_Collection.Remove(a_Row);
		}
		
		/// <summary>
		/// Number of elements - ReadOnly.
		/// </summary>
		public int Count
		{
			get	{	return m_Collection.Count;	}
		}

		/// <summary>
		/// Ritorna elemento in specifica locazione.
		/// </summary>
		public EVTAFENTableRow this[int a_nIndex]
		{
			get	{	return m_Collection[a_nIndex];	}
		}

		/// <summary>
		/// Crea un nuovo row.
		/// </summary>
		public EVTAFENTableRow NewRow()
		{
			// The provider creates the row; this method never adds it to the collection.
			return m_DataProvider.NewRow();
		}

		/// <summary>
		/// Enumeratore.
		/// </summary>
		public IEnumerator<EVTAFENTableRow> GetEnumerator()
		{
			// Calling Add, Remove, Clear or Load while enumerating makes the enumerator throw.
			return m_Collection.GetEnumerator();
		}

		/// <summary>
		/// Enumeratore.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Collection.GetEnumerator();
		}
	}
}
