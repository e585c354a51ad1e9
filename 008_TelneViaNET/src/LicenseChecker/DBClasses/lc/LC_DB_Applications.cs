/*
 * Maps an LC_DB_Applications row that ties a LicenseReleaseID to an id_database, a url of up to
 * 150 characters and an id_application_host, with a bloccato flag.
 */
using TelneVia.DBClasses.lc;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_DB_Applications")]
    public class LC_DB_Applications : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int LicenseReleaseID { get; set; }
        [MDB_DBColumn()]
        public int id_database { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string url { get; set; }
        [MDB_DBColumn()]
        public int id_application_host { get; set; }
        /// <summary>
        /// A non-nullable bool, unlike the nullable flags in other classes here, so it cannot hold
        /// a missing value.
        /// </summary>
        [MDB_DBColumn()]
        public bool bloccato { get; set; }

        public LC_DB_Applications() { this.Initialize(this); }
        public LC_DB_Applications(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
