/*
 * Maps the notes table with ID as its key field and carries the note's columns as properties.
 * These include a gestita flag that MDBNote's row-reading constructors do not read. MDBNote can be
 * built from an instance through its GetDataRow result. Both constructors call Initialize on the
 * new object.
 */
using System;

namespace TelneVia
{
  //========================================================================================================
  [MDB_DBClass_Def(TableName = "$$Notes", KeyFieldName = "ID")]
  public class MDB_Note : MDB_DBClass
  {
    //----------------------------------------------------------------------------------------------------
    [MDB_DBColumn]                 public int ID { get; set; }
    [MDB_DBColumn]                 public string NomeTabella { get; set; }
    [MDB_DBColumn]                 public int ID_Tipo_Nota { get; set; }
    [MDB_DBColumn]                 public int ID_Tipo_testo { get; set; }
    [MDB_DBColumn]                 public string Testo { get; set; }
    [MDB_DBColumn(Size = 50)]      public string Operatore { get; set; }
    [MDB_DBColumn]                 public DateTime Data_Ora { get; set; }
    [MDB_DBColumn]                 public bool gestita { get; set; }

    //----------------------------------------------------------------------------------------------------
    public MDB_Note()
    {
      Initialize(this);
    }
    //----------------------------------------------------------------------------------------------------
    public MDB_Note(MDBApplication p_Application)
      : base(p_Application)
    {
      Initialize(this);
    }
  }
}
