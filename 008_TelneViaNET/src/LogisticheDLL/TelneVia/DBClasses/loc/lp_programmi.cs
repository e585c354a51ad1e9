/*
 * Table class for lp_programmi: a program with a name, notes, and start and end dates, each mapped
 * as a column. Instances are built empty, bound to an application, or read by id.
 */
using System;

namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "lp_programmi")]
    public class MDB_lp_programmi: MDB_DBClass
    {
        #region === Properties ===
        [MDB_DBColumn()]
        public int id
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string nome
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string note
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public DateTime data_inizio
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public DateTime data_fine
        {
            get;
            set;
        }
        #endregion
        #region === Constructors === 
        
        public MDB_lp_programmi()
		{
        }
        public MDB_lp_programmi(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }
        
        /// <summary>
        /// Loads by primary key; MDB_lp_pianificazioni.Programma uses this constructor for its lazy
        /// load.
        /// </summary>
        public MDB_lp_programmi(MDBApplication p_Application, int p_id)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }
		
		#endregion
	}
}
