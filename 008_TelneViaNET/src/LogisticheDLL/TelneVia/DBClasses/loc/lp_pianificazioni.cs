/*
 * Table class for a planning entry shown as an appointment, linking a program, a mission, a
 * vehicle and an operator. Saving a record whose ID is -1 runs in a transaction that can assign
 * the next id_pianificazione. Deleting removes the entry's anomalies before the entry itself. The
 * program is fetched lazily through the Programma property.
 */
using TelneVia.DbProviderModels;
using System;
using System.Data;

namespace TelneVia.DBClasses.loc
{
    [Serializable]
    [MDB_DBClass_Def(TableName = "lp_pianificazioni")]
    public class MDB_lp_pianificazioni : MDB_AppointmentBase
    {
        /// <summary>
        /// Cache behind Programma; null means not yet loaded.
        /// </summary>
        private MDB_lp_programmi m_programma = null;

        #region === Properties ===
        public int id_programma
        {
            get;
            set;
        }
        
        public int id_missione
        {
            get;
            set;
        }
        
        public int id_mezzo
        {
            get;
            set;
        }
        
        public int id_operatore
        {
            get;
            set;
        }
        
        /// <summary>
        /// Grouping number separate from ID. A new record saved with 0 here gets the next free
        /// value.
        /// </summary>
        public int id_pianificazione
        {
            get;
            set;
        }

        /// <summary>
        /// The desc_ properties carry no column attributes; MDB_lp_pianificazioni_Appointment fills
        /// them from its joined query.
        /// </summary>
        public string desc_programma
        {
            get;
            set;
        }
        public string desc_missione
        {
            get;
            set;
        }
        public string desc_mezzo
        {
            get;
            set;
        }
        public string desc_operatore
        {
            get;
            set;
        }
        /// <summary>
        /// Loaded from id_programma on first read and cached afterwards. Changing id_programma
        /// later does not reload it, and the setter replaces the cache directly; setting null makes
        /// the next read load again.
        /// </summary>
        public MDB_lp_programmi Programma
        {
            get
            {
                if (m_programma == null)
                    m_programma = new MDB_lp_programmi(m_mdbApplication, id_programma);
                return m_programma;
            }
            set
            {
                m_programma = value;
            }
        }
        #endregion

        #region === Constructors === 

        public MDB_lp_pianificazioni()
		{
			Initialize(this);
		}

        public MDB_lp_pianificazioni(MDBApplication p_app)
            : base(p_app)
		{
			Initialize(this);
		}

        public MDB_lp_pianificazioni(MDBApplication p_app, int p_id)
            : base(p_app)
		{
			Initialize(this);
			Load_FromDB(p_id);
		}

        public MDB_lp_pianificazioni(MDBApplication p_app, DataRow p_dr) : base(p_app)
        {
            Initialize(this);
            Load_FromDB(p_dr);
        }
        #endregion

        /// <summary>
        /// Any ID other than -1 goes straight to the base save. Only ID -1 takes the transactional
        /// path below.
        /// </summary>
        public override int Save_ToDB(object p_id = null, bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {
            if (this.ID != -1)
                return base.Save_ToDB();

            try
            {
                m_mdbApplication.DbProvider.BeginTransaction();
                // A zero id_pianificazione becomes one more than the largest in the table, e.g. a
                // maximum of 41 gives 42, and coalesce gives 1 on an empty table. The read and the
                // save share one transaction, so a failure rolls back both.
                if (this.id_pianificazione == 0)
                    this.id_pianificazione = Convert.ToInt32(m_mdbApplication.DbProvider.ExecuteScalar("select coalesce(max(id_pianificazione),0) + 1  from " + this.TableName));
                // The base save returns the id, which is passed on after commit.
                int id = base.Save_ToDB();
                m_mdbApplication.DbProvider.CommitTransaction();
                return id;

            }
            catch (Exception)
            {
                // On any exception the transaction is rolled back and -1 is returned instead of
                // rethrowing, so callers must check the result.
                m_mdbApplication.DbProvider.RollbackTransaction();
                return -1;
            }

        }

        /// <summary>
        /// Deletes, one record at a time through MDB_lp_anomalie, every anomaly whose
        /// id_pianificazione equals this record's ID, then deletes the planning row itself.
        /// </summary>
        public override void Delete_FromDB(bool p_escludiControlloMetodiCustom = false, string p_note_storico = null)
        {

            DataTable dt = m_mdbApplication.DbProvider.GetTableData(new GetData_Par() { TableName = "lp_anomalie", Filter = "id_pianificazione=" + this.ID });
            foreach (DataRow dr in dt.Rows)
            {
                MDB_lp_anomalie anomalia = new MDB_lp_anomalie(m_mdbApplication, dr);
                anomalia.Delete_FromDB();
            }
            // Runs after the anomalies are gone.
            base.Delete_FromDB();
        }
    }
}
