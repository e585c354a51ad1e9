/*
 * Holds one group's permission on one note type. It is loaded from a row of the
 * MDBNoteTypeAuthoritys query and written to $$NOTES_TYPES_AUTHORITY by SaveToDB, which inserts
 * when no ID is known and otherwise updates only PERMISSION_ID.
 */
using System;
using System.Data;

namespace TelneVia
{
    /// <summary>
    /// Identifica un'autorizzazione di un gruppo su un tipo di nota in MDB.
    /// </summary>
    public class MDBNoteTypeAuthority
	{

		private MDBApplication m_Application;

		private int? m_nID = null;

		private int m_nID_Gruppo;
		private int m_iIDNote;
		private int m_iPermissionID;
		private string m_sTabellaRiferimento;

		public int? ID
		{
			get { return m_nID; }
		}

		public int ID_NOTE_TYPE
		{
			get { return m_iIDNote; }
			set { m_iIDNote = value; }
		}
		public int ID_GROUP
		{
			get { return m_nID_Gruppo; }
			set { m_nID_Gruppo = value; }
		}
		public int PERMISSION_ID
		{
			get { return m_iPermissionID; }
			set { m_iPermissionID = value; }
		}
		public string TABELLA_RIFERIMENTO
		{
			get { return m_sTabellaRiferimento; }
			set { m_sTabellaRiferimento = value; }
		}

		public MDBNoteTypeAuthority(MDBApplication a_Application)
		{

			m_Application = a_Application;
		}

		public MDBNoteTypeAuthority(MDBApplication a_Application, DataRow a_Row)
			: this(a_Application)
		{
			try
			{
				m_nID = MDBUtilities.ToIntNull(a_Row["ID"]);
				// ID_Gruppo and IDNote are aliases from the MDBNoteTypeAuthoritys query; the
				// direct int casts need non-null integers, which that query's isnull on
				// PERMISSION_ID provides, while a DBNull NomeTabella becomes null through as.
				m_nID_Gruppo = (int)a_Row["ID_Gruppo"];
				m_iIDNote = (int)a_Row["IDNote"];
				m_iPermissionID = (int)a_Row["PERMISSION_ID"];
				m_sTabellaRiferimento = a_Row["NomeTabella"] as string;
			}
			catch (MDBException prevEx)
			{
				throw new MDBException("[MDBNoteTypeAuthority]: can't load document category", prevEx);
			}
			catch (Exception ex)
			{
				throw new MDBException("[MDBNoteTypeAuthority]: can't load document category", ex);
			}
		}



		public void SaveToDB()
		{
			string strSql = null;
			string tblname = m_Application.DbProvider.ValidateName("$$NOTES_TYPES_AUTHORITY");
			if (!ID.HasValue)
			{
				// No ID is read back after this insert, so ID still has no value afterwards.
				strSql = string.Format("INSERT INTO {0} (ID_NOTE_TYPE, ID_GROUP, PERMISSION_ID) VALUES ({1}, {2}, {3})", tblname, ID_NOTE_TYPE, ID_GROUP, PERMISSION_ID);
			}
			else
			{
				strSql = string.Format("UPDATE {0} SET PERMISSION_ID = {1} WHERE ID = {2}", tblname, PERMISSION_ID, ID);
			}
			m_Application.DbProvider.ExecuteCommand(strSql);
		}

	}
}
