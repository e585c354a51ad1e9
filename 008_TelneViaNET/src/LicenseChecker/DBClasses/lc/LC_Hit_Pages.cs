/*
 * Maps an LC_Hit_Pages row recording a request against a LicenseReleaseID: its Date, RequestIp,
 * Username, a Path of up to 500 characters, and the full Url and UrlReferrer.
 */
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_Hit_Pages")]
    public class LC_Hit_Pages : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int LicenseReleaseID { get; set; }
        [MDB_DBColumn()]
        public DateTime Date { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string RequestIp { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string Username { get; set; }
        [MDB_DBColumn(Size = 500)]
        public string Path { get; set; }
        /// <summary>
        /// Url and UrlReferrer have no Size, unlike Path, which is declared with 500.
        /// </summary>
        [MDB_DBColumn()]
        public string Url { get; set; }
        [MDB_DBColumn()]
        public string UrlReferrer { get; set; }

        public LC_Hit_Pages() { this.Initialize(this); }
        public LC_Hit_Pages(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
