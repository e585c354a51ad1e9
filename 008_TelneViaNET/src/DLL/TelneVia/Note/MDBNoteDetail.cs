/*
 * Maps rows of $$NOTES_DETAIL, each linking a note ID to a record key of up to 250 characters;
 * both constructors call Initialize on the new object.
 */
namespace TelneVia
{
  [MDB_DBClass_Def(TableName = "$$NOTES_DETAIL")]
  public class MDBNoteDetail : MDB_DBClass
  {
    [MDB_DBColumn] public int       ID        { get; set; }
    [MDB_DBColumn] public int       ID_Nota   { get; set; }
    [MDB_DBColumn(Size = 250)]
                   public string    Record_Key { get; set; }


    public MDBNoteDetail()
    {
      Initialize(this);
    }
    public MDBNoteDetail(MDBApplication application)
      : base(application)
    {
      Initialize(this);
    }
  }
}
