/*
 * Maps a row of the table declared in lower case as lc_config, while the class is named LC_Config.
 * Each row holds a nome and valore pair for an id_application and application_section, with a
 * data_ins date and an optional hitted flag.
 */
using System;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "lc_config")]
    public class LC_Config : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id { get; set; }
        [MDB_DBColumn()]
        public int id_application { get; set; }
        [MDB_DBColumn()]
        public string application_section { get; set; }
        [MDB_DBColumn(Size = 150)]
        public string nome { get; set; }
        [MDB_DBColumn()]
        public string valore { get; set; }
        [MDB_DBColumn()]
        public DateTime data_ins { get; set; }
        [MDB_DBColumn()]
        public bool? hitted { get; set; }

        public LC_Config() { this.Initialize(this); }
        public LC_Config(MDBApplication application) : base(application) { this.Initialize(this); }
    }
}
