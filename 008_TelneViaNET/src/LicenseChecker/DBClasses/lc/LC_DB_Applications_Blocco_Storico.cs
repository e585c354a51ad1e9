/*
 * Maps an LC_DB_Applications_Blocco_Storico row. For one id_db_application it holds a data
 * timestamp, an operatore name of up to 50 characters, a bloccato value and free-text note.
 */
using TelneVia;
using TelneVia.DBClasses.lc;
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Applications_Blocco_Storico")]
    public class LC_DB_Applications_Blocco_Storico : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int id_db_application { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so the row cannot store a missing timestamp.
        /// </summary>
        [MDB_DBColumn()]
        public DateTime data { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string operatore { get; set; }
        [MDB_DBColumn()]
        public bool bloccato { get; set; }
        [MDB_DBColumn()]
        public string note { get; set; }

        public LC_DB_Applications_Blocco_Storico() { this.Initialize(this); }
        public LC_DB_Applications_Blocco_Storico(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
