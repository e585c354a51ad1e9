/*
 * Maps an LC_ExtraData row keyed by ExtraDataID that attaches a Name and Value to a LicenseID and
 * to an ID_ExtraData_Doc. HistoryEnabled is set on this class definition.
 */
using TelneVia;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_ExtraData", KeyFieldName = "ExtraDataID", HistoryEnabled = true)]
    public class LC_ExtraData : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int ExtraDataID { get; set; }
        [MDB_DBColumn()]
        public int LicenseID { get; set; }
        [MDB_DBColumn()]
        public string Value { get; set; }
        [MDB_DBColumn()]
        public int ID_ExtraData_Doc { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string Name { get; set; }
        /// <summary>
        /// Has no MDB_DBColumn attribute, unlike the other properties, so it is not declared as a
        /// column of the table.
        /// </summary>
        public string ModuleName { get; set; }
        public LC_ExtraData() { this.Initialize(this); }
        public LC_ExtraData(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
