/*
 * Maps one crash-record row of LC_Bug_Report, keyed by ID_BUG_REPORT. It holds the device and app
 * version fields, the stack trace, the shared preferences text, the request IP, the user name and
 * two timestamps.
 */
using TelneVia;
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_Bug_Report", KeyFieldName = "ID_BUG_REPORT")]
    public class LC_Bug_Report : MDB_DBClass
    {
        [MDB_DBColumn()]
        public Int32 ID_BUG_REPORT { get; set; }
        [MDB_DBColumn(Size = 50)]
        public String REQUESTIP { get; set; }
        [MDB_DBColumn(Size = 50)]
        public String APP_VERSION_NAME { get; set; }
        /// <summary>
        /// USER_CRASH_DATE and DATAORA are both nullable, so a report can be stored with either
        /// timestamp missing.
        /// </summary>
        [MDB_DBColumn()]
        public DateTime? USER_CRASH_DATE { get; set; }
        [MDB_DBColumn(Size = 10)]
        public String ANDROID_VERSION { get; set; }
        [MDB_DBColumn(Size = 255)]
        public String PHONE_MODEL { get; set; }
        [MDB_DBColumn(Size = 255)]
        public String PACKAGE_NAME { get; set; }
        /// <summary>
        /// Declared without a Size, like the other long-text fields here, while the short identity
        /// fields carry sizes from 10 to 255.
        /// </summary>
        [MDB_DBColumn()]
        public String STACK_TRACE { get; set; }
        [MDB_DBColumn()]
        public String DEVICE_ID { get; set; }
        [MDB_DBColumn()]
        public String APP_VERSION_CODE { get; set; }
        [MDB_DBColumn()]
        public String SHARED_PREFERENCES { get; set; }
        [MDB_DBColumn()]
        public String NOME_UTENTE { get; set; }
        [MDB_DBColumn()]
        public DateTime? DATAORA { get; set; }
        public LC_Bug_Report() { this.Initialize(this); }
        public LC_Bug_Report(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
