/*
 * Maps a row pairing an integer CODICE, used as the key, with its DESCRIZIONE text. The table name
 * is declared as "$LC_Customer_Rivenditori", leading dollar sign included.
 */
using TelneVia;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "$LC_Customer_Rivenditori", KeyFieldName = "CODICE")]
    public class LC_Customer_Rivenditori : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int CODICE { get; set; }
        [MDB_DBColumn()]
        public string DESCRIZIONE { get; set; }
        public LC_Customer_Rivenditori() { this.Initialize(this); }
        public LC_Customer_Rivenditori(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
