/*
 * Gives access to the note type catalogs, each built on first read and cached. It also finds the
 * permission entry that links a note type to a user group. FindNoteTypeAuthority joins
 * $$NOTES_TYPES_AUTHORITY with $$NOTES_TYPES and wraps the first matching row in an
 * MDBNoteTypeAuthority.
 */
using System;
using System.Data;

namespace TelneVia
{
  public class MDBNoteCatalog
  {
    MDBApplication m_Application;
    MDBNotesTypes  m_NotesTypes;
    MDBNoteTypeAuthoritys m_NoteTypeAuthoritys;

    //----------------------------------------------------------------------------------------------------
    public MDBNotesTypes NotesTypes
    {
      get 
      { 
        // The collection is created on first access, then the same instance is returned on later
        // reads.
        if ( m_NotesTypes == null )
          m_NotesTypes = new MDBNotesTypes( m_Application );

        return m_NotesTypes; 
      }
    }

    //----------------------------------------------------------------------------------------------------
    public MDBNoteTypeAuthoritys NotesTypesAuthority
    {
      get
      {
        if (m_NoteTypeAuthoritys == null)
          m_NoteTypeAuthoritys = new MDBNoteTypeAuthoritys(m_Application);

        return m_NoteTypeAuthoritys;
      }
    }


    //----------------------------------------------------------------------------------------------------
    public MDBNoteCatalog(MDBApplication a_Application)
    {
      m_Application = a_Application;
    }

    //----------------------------------------------------------------------------------------------------
    public MDBNoteTypeAuthority FindNoteTypeAuthority(int idNoteType, int idGroup)
    {
      MDBNoteTypeAuthority NTA = null;

      DataTable table_Param = null;

      String SQLstr = null;
      // Both table names pass through ValidateName. The query selects the authority ID, note type,
      // group and permission, plus the type's NomeTabella.
      String NAMETable1 = m_Application.DbProvider.ValidateName("$$NOTES_TYPES_AUTHORITY");
      String NAMETable2 = m_Application.DbProvider.ValidateName("$$NOTES_TYPES");

      // The two integer arguments are formatted straight into the WHERE clause; for example, note
      // type 3 and group 5 give "WHERE ID_NOTE_TYPE = 3 AND ID_GROUP = 5".
      SQLstr = String.Format("SELECT {0}.ID, {1}.ID_NOTE_TYPE as IDNote, {2}.ID_GROUP as ID_Gruppo, {3}.PERMISSION_ID, {4}.NomeTabella " +
                             "FROM {5} INNER JOIN {6} on {7}.ID = {8}.ID_NOTE_TYPE " +
                             "WHERE ID_NOTE_TYPE = {9} AND ID_GROUP = {10}", NAMETable1, NAMETable1, NAMETable1, NAMETable1, NAMETable2, NAMETable1, NAMETable2, NAMETable2, NAMETable1, idNoteType, idGroup);

      table_Param = m_Application.DbProvider.GetTableData(SQLstr);

      // Only the first matching row is used, and with no match the method returns null.
      if (table_Param.Rows.Count > 0)
      {
        NTA = new MDBNoteTypeAuthority(m_Application, table_Param.Rows[0]);
      }
      else
        NTA = null;

      return NTA;

    }
  }
}
