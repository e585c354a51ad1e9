/*
 * Maps an LC_DB_Applications_Host row giving a server name of up to 250 characters, api_url and
 * api_auth texts of up to 100 characters each, and an 8-character id_cliente.
 */
using TelneVia.DBClasses.lc;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Applications_Host")]
    public class LC_DB_Applications_Host : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        /// <summary>
        /// Same 8-character size as ID_Cliente on LC_Customer and id_cliente on LC_DB_Database.
        /// </summary>
        [MDB_DBColumn(Size = 8)]
        public string id_cliente { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string nome_server { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string api_url { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string api_auth { get; set; }

        public LC_DB_Applications_Host() { this.Initialize(this); }
        public LC_DB_Applications_Host(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
