/*
 * Maps the lp_anomalie table onto a record class whose column-marked properties mirror its fields.
 * Every constructor calls Initialize(this) first, and two of them then load the record, either by
 * primary key or from a DataRow already fetched. MDB_lp_pianificazioni.Delete_FromDB builds these
 * records from rows and deletes them one by one.
 */
using System;
using System.Data;

namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "lp_anomalie")]
    public class MDB_lp_anomalie : MDB_DBClass
    {
        #region === Properties ===
        [MDB_DBColumn()]
        public int id
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public DateTime data
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public int id_pianificazione
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable, so an anomaly can be stored with no operator; id_mezzo below works the same
        /// way.
        /// </summary>
        [MDB_DBColumn()]
        public int? id_operatore
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public int? id_mezzo
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string descrizione
        {
            get;
            set;
        }
        #endregion

        #region === Constructors ===
        public MDB_lp_anomalie()
        {
            Initialize(this);
        }

        public MDB_lp_anomalie(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }

        /// <summary>
        /// Initialize runs before Load_FromDB, the order every loading constructor in these classes
        /// keeps.
        /// </summary>
        public MDB_lp_anomalie(MDBApplication p_Application, int p_id)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }


        /// <summary>
        /// Fills the record from a row already read, so no query by id is made.
        /// </summary>
        public MDB_lp_anomalie(MDBApplication p_Application, DataRow p_dr)
           : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_dr);
        }

        #endregion
    }
}
