/*
 * Maps an LC_Hit_ExtraData row: one dated entry tying a LicenseReleaseID to an ID_ExtraData_Doc,
 * stored as its own row with an id.
 */
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_Hit_ExtraData")]
    public class LC_Hit_ExtraData : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int LicenseReleaseID { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so every entry has a date.
        /// </summary>
        [MDB_DBColumn()]
        public DateTime Date { get; set; }
        [MDB_DBColumn()]
        public int ID_ExtraData_Doc { get; set; }
        public LC_Hit_ExtraData() { this.Initialize(this); }
        public LC_Hit_ExtraData(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
