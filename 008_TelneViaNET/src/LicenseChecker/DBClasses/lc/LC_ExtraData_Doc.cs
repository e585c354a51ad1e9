/*
 * Maps an LC_ExtraData_Doc row with Name, AdmittedValues and Description texts and an optional
 * ProductID and ModuleID.
 */
using TelneVia;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_ExtraData_Doc")]
    public class LC_ExtraData_Doc : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int ID { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string Name { get; set; }
        [MDB_DBColumn()]
        public string AdmittedValues { get; set; }
        [MDB_DBColumn()]
        public int? ProductID { get; set; }
        [MDB_DBColumn()]
        public string Description { get; set; }
        [MDB_DBColumn()]
        public int? ModuleID { get; set; }
        /// <summary>
        /// Like LC_ExtraData.ModuleName, this carries no column attribute, so only ModuleID is
        /// declared as a column here.
        /// </summary>
        public string ModuleName { get; set; }

        public LC_ExtraData_Doc() { this.Initialize(this); }
        public LC_ExtraData_Doc(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
