/*
 * Maps a regole row holding a rule name, where_sql, internal_state, note and advanced_parameter
 * texts, an id_tipologia_regola and an integer priorita.
 */
using TelneVia;
using System;

namespace TelneVia.DBClasses.Regole
{
    [MDB_DBClass_Def(TableName = "regole")]
    public class regole : MDB_DBClass
    {
        [MDB_DBColumn()]
        public Int32 id { get; set; }
        [MDB_DBColumn(Size = 150)]
        public String nome_regola { get; set; }
        /// <summary>
        /// Declared with no Size, as are internal_state, note and advanced_parameter; only
        /// nome_regola has a size, 150.
        /// </summary>
        [MDB_DBColumn()]
        public String where_sql { get; set; }
        [MDB_DBColumn()]
        public String internal_state { get; set; }
        [MDB_DBColumn()]
        public String note { get; set; }
        [MDB_DBColumn()]
        public Int32 id_tipologia_regola { get; set; }
        [MDB_DBColumn()]
        public int priorita { get; set; }
        [MDB_DBColumn()]
        public string advanced_parameter { get; set; }

        public regole() { this.Initialize(this); }
        public regole(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
