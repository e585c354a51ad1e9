/*
 * Maps an LC_DB_LogTables row naming a table, its schema and its date column, together with
 * num_giorni_storico, an integer kept per table.
 */
namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_LogTables")]
    public class LC_DB_LogTables : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string nome_tabella { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string nome_campo_data { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string schema_tabella { get; set; }
        /// <summary>
        /// Non-nullable int, so the row always carries a number here.
        /// </summary>
        [MDB_DBColumn()]
        public int num_giorni_storico { get; set; }

        public LC_DB_LogTables() { this.Initialize(this); }
        public LC_DB_LogTables(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
