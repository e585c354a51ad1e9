/*
 * Keeps one $$NOTES_TYPES row in memory and writes it back. A row-based constructor loads the
 * fields. SaveToDb inserts the row or updates it, depending on whether an ID is known. Delete
 * removes the type and its $$NOTES_TYPES_AUTHORITY rows, then drops it from the application's note
 * type collection. Two query methods list the users and groups linked to a type through authority
 * rows whose PERMISSION_ID is 2. Property setters change only memory; nothing reaches the database
 * until SaveToDb runs.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace TelneVia
{

    /// <summary>
    /// Identifica una nota in MDB con le relative caratteristiche.
    /// </summary>
    public class MDBNoteType
	{

		private MDBApplication m_Application;
		/// <summary>
		/// Null until the type is read from a row or inserted by SaveToDb, and SaveToDb uses it to
		/// choose between INSERT and UPDATE.
		/// </summary>
		private int? m_nID = null;

		private string m_sNomeTabella;
		private string m_sOggettoPredefinito;
		private string m_sDescrizione;
		private string m_sTestoPredefinito;

		public int? ID
		{
			get { return m_nID; }
		}
		public string Descrizione
		{
			get { return m_sDescrizione; }
			set { m_sDescrizione = value; }
		}
		public string NomeTabella
		{
			get { return m_sNomeTabella; }
			set { m_sNomeTabella = value; }
		}
		public string TestoPredefinito
		{
			get { return m_sTestoPredefinito; }
			set { m_sTestoPredefinito = value; }
		}
		public string OggettoPredefinito
		{
			get { return m_sOggettoPredefinito; }
			set { m_sOggettoPredefinito = value; }
		}

		public MDBNoteType(MDBApplication a_Application)
		{

			m_Application = a_Application;
		}

		public MDBNoteType(MDBApplication a_Application, DataRow a_Row) : this(a_Application)
		{
			try
			{
				// The ID goes through ToString and Convert.ToInt32, so a DBNull ID gives an empty
				// string and a conversion error, rethrown as MDBException; DBNull text columns
				// become empty strings.
				m_nID = Convert.ToInt32(a_Row["ID"].ToString());
				m_sNomeTabella = a_Row["NomeTabella"].ToString();
				m_sDescrizione = a_Row["DESCRIZIONE"].ToString();
				m_sTestoPredefinito = a_Row["TESTO_PREDEFINITO"].ToString();
				m_sOggettoPredefinito = a_Row["oggetto_predefinito"].ToString();
			}
			catch (MDBException prevEx)
			{
				throw new MDBException("[MDBDocumentCategory]: can't load document category", prevEx);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBDocumentCategory]: can't load document category", ex);
			}
		}



		public void SaveToDb()
		{
			string strSql = null;
			string tblname = m_Application.DbProvider.ValidateName("$$NOTES_TYPES");
			Func<string, string> test = m_Application.DbProvider.ValidateValue;
			// With no ID an INSERT is built, otherwise the row with that ID gets all four text
			// fields; each text value passes through ValidateValue via the test delegate.
			if (!ID.HasValue)
			{
				strSql = string.Format("INSERT INTO {0} (NomeTabella, DESCRIZIONE, TESTO_PREDEFINITO, oggetto_predefinito) VALUES ({1}, {2}, {3},{4})", tblname, test(NomeTabella), test(Descrizione), test(TestoPredefinito), test(OggettoPredefinito));
			}
			else
			{
				strSql = string.Format("UPDATE {0} SET NomeTabella = {1}, DESCRIZIONE = {2}, TESTO_PREDEFINITO = {3},oggetto_predefinito={4} WHERE ID = {5}", tblname, test(NomeTabella), test(Descrizione), test(TestoPredefinito), test(OggettoPredefinito), ID);
			}
			m_Application.DbProvider.ExecuteCommand(strSql);
			// The new ID is read back as the highest ID among rows with the same NomeTabella and
			// DESCRIZIONE; if MAX returns null, ID stays null and the next SaveToDb inserts again.
			if (!ID.HasValue)
			{
				var dt = m_Application.DbProvider.GetTableData(string.Format("SELECT MAX(ID) FROM {0} WHERE NomeTabella = {1} AND DESCRIZIONE = {2}", tblname, test(NomeTabella), test(Descrizione)));
				if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
					m_nID = Convert.ToInt32(dt.Rows[0][0]);
			}
		}

		public void Delete()
		{
			try
			{
				// Authority rows for this type are deleted before the type row, in one
				// transaction, so a failure in either rolls back both.
				string strSql = string.Format("delete from {0} where {1}={2}", m_Application.DbProvider.ValidateName("$$NOTES_TYPES_AUTHORITY"), m_Application.DbProvider.ValidateName("ID_NOTE_TYPE"), m_Application.DbProvider.ValidateValue(m_nID.ToString()));
				string strSql2 = string.Format("delete from {0} where {1}={2}", m_Application.DbProvider.ValidateName("$$NOTES_TYPES"), m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(m_nID.ToString()));
				m_Application.DbProvider.BeginTransaction();
				m_Application.DbProvider.ExecuteCommand(strSql);
				m_Application.DbProvider.ExecuteCommand(strSql2);
				m_Application.DbProvider.CommitTransaction();
				m_Application.NoteCatalog.NotesTypes.Delete(this);
			}
			catch (MDBException prevEx)
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException("[MDBDocumentType]: can't delete type", prevEx);
			}
			catch (Exception ex)
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException("[MDBDocumentType]: can't delete type", ex);
			}
		}

		/// <summary>
		/// Ritorna gli utenti abilitati ad una nota. Nessun elemento se non ci sono delle associazioni preventive nella tabella di riferimento
		/// </summary>
		/// <param name="p_app">app->MDBApplication</param>
		/// <param name="p_id_nota">id della MDBNote</param>
		/// <param name="p_ExludeGroups">lista degli id dei gruppi</param>
		/// <example>
		///		<code>
		///			MDBUsers users = p_nType.getEnabledUsers(app, p_nType.ID.ToString(), new List&lt;int&gt;());
		///		</code>
		/// </example>
		/// <returns></returns>
		public MDBUsers getEnabledUsers(MDBApplication p_app, string p_id_nota, List<int> p_ExludeGroups)
		{
			MDBUsers users = new MDBUsers();
			users.Clear();
			System.Text.StringBuilder strSql = new System.Text.StringBuilder();

			strSql.AppendFormat("select distinct {0}.* from {1}", p_app.Vn("$$S_Users"), p_app.Vn("$$S_Groups"));
			// Joins groups to their authority rows, then through $$S_Authority memberships to
			// users; distinct returns each user once even when several of their groups qualify.
			strSql.AppendFormat("	join {0} on {0}.{1}={2}.{3}", p_app.Vn("$$NOTES_TYPES_AUTHORITY"), p_app.Vn("ID_GROUP"), p_app.Vn("$$S_Groups"), p_app.Vn("ID"));
			strSql.AppendFormat("	join {0} on {0}.{1} = {2}.{3}", p_app.Vn("$$S_Authority"), p_app.Vn("GroupID"), p_app.Vn("$$S_Groups"), p_app.Vn("ID"));
			strSql.AppendFormat("	join {0} on {0}.{1} = {2}.{3}", p_app.Vn("$$S_Users"), p_app.Vn("ID"), p_app.Vn("$$S_Authority"), p_app.Vn("UserID"));
			// An empty or null type id adds no type filter, so groups with PERMISSION_ID 2 on any
			// note type count.
			if (string.IsNullOrEmpty(p_id_nota))
			{
				strSql.AppendFormat("	where {0} = 2 ", p_app.Vn("PERMISSION_ID"));
			}
			else
			{
				strSql.AppendFormat("	where {0}.{1} = {2} and {3} = 2 ", p_app.Vn("$$NOTES_TYPES_AUTHORITY"), p_app.Vn("ID_NOTE_TYPE"), p_app.DbProvider.ValidateValue(p_id_nota), p_app.Vn("PERMISSION_ID"));
			}
			// The list must not be null, as Count is read; IDs 3 and 7 give not in (3,7), and the
			// WHERE above is always present, so the appended and is valid.
			if (p_ExludeGroups.Count > 0)
			{
				strSql.AppendFormat(" and {0}.{1} not in ({2}) ", p_app.Vn("$$S_Groups"), p_app.Vn("ID"), string.Join(",", p_ExludeGroups));
			}
			foreach (DataRow item in p_app.DbProvider.GetTableData(strSql.ToString()).Rows)
			{
				users.Add(new MDBUser(p_app, item));
			}
			return users;

		}

		/// <summary>
		/// Ritorna i gruppi abilitati ad una nota. Nessun elemento se non ci sono delle associazioni preventive nella tabella di riferimento
		/// </summary>
		/// <param name="p_app">app->MDBApplication</param>
		/// <param name="p_id_nota">id della MDBNote</param>
		/// <example>
		///		<code>
		///			MDBUserGroups users = p_nType.getEnabledGroups(app, p_nType.ID.ToString());
		///		</code>
		/// </example>
		/// <returns></returns>
		public MDBUserGroups getEnabledGroups(MDBApplication p_app, string p_id_nota)
		{
			System.Text.StringBuilder strSql = new System.Text.StringBuilder();
			// Same join and PERMISSION_ID 2 filter as getEnabledUsers, without user tables or
			// exclusions; distinct keeps each group once.
			strSql.AppendFormat(" select distinct {0}.* from {0}", p_app.Vn("$$S_Groups"));
			strSql.AppendFormat("	join {0} on {0}.{1}={2}.{3}", p_app.Vn("$$NOTES_TYPES_AUTHORITY"), p_app.Vn("ID_GROUP"), p_app.Vn("$$S_Groups"), p_app.Vn("ID"));
			if (string.IsNullOrEmpty(p_id_nota))
			{
				strSql.AppendFormat("	where {0} = 2", p_app.Vn("PERMISSION_ID"));
			}
			else
			{
				strSql.AppendFormat("	where {0}.{1} = {2} and {3} = 2", p_app.Vn("$$NOTES_TYPES_AUTHORITY"), p_app.Vn("ID_NOTE_TYPE"), p_app.DbProvider.ValidateValue(p_id_nota), p_app.Vn("PERMISSION_ID"));
			}
			MDBUserGroups users = new MDBUserGroups();
			foreach (DataRow item in p_app.DbProvider.GetTableData(strSql.ToString()).Rows)
			{
				users.Add(new MDBUserGroup(p_app, item));
			}
			return users;
		}


	}
}
