/*
 * Maps rows of $$NOTES_HISTORY, the log MDBNote writes for each created, modified or deleted
 * field. Each row holds the note ID, date, user, action text, field name, old and new values as
 * strings, record key and table name. Both constructors call Initialize on the new object.
 */
using System;

namespace TelneVia
{
  [MDB_DBClass_Def(TableName = "$$NOTES_HISTORY")]
  public class MDBNoteHistory : MDB_DBClass
  {
    [MDB_DBColumn               ] public int      ID          { get; set; }
    [MDB_DBColumn               ] public int      NoteID      { get; set; }
    [MDB_DBColumn               ] public DateTime Date        { get; set; }
    [MDB_DBColumn(Size = 255)   ] public string   UserID      { get; set; }
    [MDB_DBColumn(Size = 50)    ] public string   Action      { get; set; }
    [MDB_DBColumn(Size = 255)   ] public string   FieldName   { get; set; }
    [MDB_DBColumn               ] public string   OldValue    { get; set; }
    [MDB_DBColumn               ] public string   NewValue    { get; set; }
    [MDB_DBColumn(Size = 250)   ] public string   Record_Key  { get; set; }
    [MDB_DBColumn(Size = 50)    ] public string   NomeTabella { get; set; }

    public MDBNoteHistory()
    {
      Initialize(this);
    }
    public MDBNoteHistory(MDBApplication application)
      : base(application)
    {
      Initialize(this);
    }
  }
}
