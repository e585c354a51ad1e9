/*
 * Maps an LC_Device row keyed by DeviceID. It carries the IMEI, description, name and Utilizzatore
 * text fields, a nullable CreationDate, an Enabled value and an optional Uso_Interno flag.
 */
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_Device", KeyFieldName = "DeviceID")]
    public class LC_Device : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int DeviceID { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string IMEI { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string DeviceDesc { get; set; }
        [MDB_DBColumn()]
        public DateTime? CreationDate { get; set; }
        /// <summary>
        /// Declared as int rather than bool, unlike Uso_Interno below, which is a nullable bool.
        /// </summary>
        [MDB_DBColumn()]
        public int Enabled { get; set; }
        [MDB_DBColumn()]
        public string Note { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string Utilizzatore { get; set; }
        [MDB_DBColumn(Size = 255)]
        public string DeviceName { get; set; }
        [MDB_DBColumn()]
        public bool? Uso_Interno { get; set; }
        public LC_Device() { this.Initialize(this); }
        public LC_Device(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
