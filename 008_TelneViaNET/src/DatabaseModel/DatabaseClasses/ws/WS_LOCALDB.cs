/*
 * Maps a row of the $$WS_LOCALDB table, whose key field is named ID. Each row holds a file name,
 * creation and last-request times, and text listing the requested tables. It has only the
 * parameterless and application constructors, with no load-by-id overload.
 */
using System;

namespace TelneVia.DBClasses.ws
{
    [MDB_DBClass_Def(TableName = "$$WS_LOCALDB", KeyFieldName = "ID")]
    public class WS_LOCALDB : MDB_DBClass
    {
        [MDB_DBColumn]
        public int ID { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string NOME_FILE { get; set; }
        [MDB_DBColumn]
        public DateTime DATA_CREAZIONE { get; set; }
        [MDB_DBColumn]
        public DateTime DATA_ULTIMA_RICHIESTA { get; set; }
        [MDB_DBColumn]
        public string TABELLE_RICHIESTE { get; set; }

        public WS_LOCALDB() { }

        public WS_LOCALDB(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }


    }
}
