/*
 * Maps an LC_DB_LogTables_Log row that holds a data timestamp, the integer num_record_eliminati
 * and a note for one id_database and tabella.
 */
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_LogTables_Log")]
    public class LC_DB_LogTables_Log : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int id_database { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an entry cannot be stored without a timestamp.
        /// </summary>
        [MDB_DBColumn()]
        public DateTime data { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string tabella { get; set; }
        [MDB_DBColumn()]
        public int num_record_eliminati { get; set; }
        [MDB_DBColumn()]
        public string note { get; set; }

        public LC_DB_LogTables_Log() { this.Initialize(this); }
        public LC_DB_LogTables_Log(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
