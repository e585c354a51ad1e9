/*
 * Maps an LC_DB_Database row describing a database: its name, alias and login credentials, an
 * optional port, and the ids of its provider, release type, datasource and product, plus an
 * 8-character id_cliente.
 */
namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Database")]
    public class LC_DB_Database : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int id_database_provider { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string name { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string alias { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string username { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string password { get; set; }
        /// <summary>
        /// Nullable, so a row may leave the port unset, while every other id-like field here is a
        /// plain int.
        /// </summary>
        [MDB_DBColumn()]
        public int? port { get; set; }
        [MDB_DBColumn()]
        public int id_release_type { get; set; }
        [MDB_DBColumn(Size = 8)]
        public string id_cliente { get; set; }
        [MDB_DBColumn()]
        public int id_database_datasource { get; set; }
        /// <summary>
        /// Nullable bool, so besides true and false the value may be absent.
        /// </summary>
        [MDB_DBColumn()]
        public bool? ritenta_operazioni { get; set; }
        [MDB_DBColumn()]
        public int productid { get; set; }

        public LC_DB_Database() { this.Initialize(this); }
        public LC_DB_Database(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
