/*
 * Table class for operators: personal data, badge code, pin, linked user and image are each mapped
 * as a column. The tags property lazily loads the operator's tag links keyed by table name
 * "operatori" and the operator id. MDB_lp_indisponibilita_operatori_Appointment filters on those
 * same links.
 */
using System.Collections.Generic;
using System.Data;

namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "operatori")]
    public class MDB_operatori : MDB_DBClass
    {
        /// <summary>
        /// Cache behind tags; null means not yet loaded.
        /// </summary>
        private List<MDB_tags_entita> m_tags = null;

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
        public string cognome
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string matricola
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string codice_fiscale
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string email
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string telefono
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public bool attivo
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public string codice_badge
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
        public string pin
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable, so an operator may have no linked user.
        /// </summary>
        [MDB_DBColumn()]
        public int? id_user
        {
            get;
            set;
        }

        [MDB_DBColumn()]
        public string immagine
        {
            get;
            set;
        }
        /// <summary>
        /// Carries no column attribute, unlike the fields above.
        /// </summary>
        public bool rispetta_vincoli
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the tag links whose table name is "operatori" and whose key is this id as text,
        /// with the tag name joined in, ordered by that name. It is cached after the first read;
        /// setting null makes the next read query again.
        /// </summary>
        public List<MDB_tags_entita> tags
        {
            get
            {
                if (m_tags == null)
                {
                    m_tags = new List<MDB_tags_entita>();
                    string sql = string.Format("select tags_entita.id, tags_entita.id_tag, tags_entita.nome_tabella, tags_entita.chiave_entita,tags.nome as nome_tag from tags_entita join tags on tags.id = tags_entita.id_tag where tags_entita.nome_tabella = {0} and tags_entita.chiave_entita = {1} order by tags.nome", m_mdbApplication.DbProvider.ValidateValue("operatori"), m_mdbApplication.DbProvider.ValidateValue(id.ToString()));
                    DataTable dt = m_mdbApplication.DbProvider.GetTableData(sql);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row becomes an MDB_tags_entita bound to this application.
                        MDB_tags_entita artt = new MDB_tags_entita(m_mdbApplication);
                        artt.Load_FromDB(dr);
                        m_tags.Add(artt);
                    }
                }
                return m_tags;
            }
            set
            {
                m_tags = value;
            }
        }
        #endregion

        #region === Constructors ===

        public MDB_operatori()
		{
}
        public MDB_operatori(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }
        
        /// <summary>
        /// Loads by primary key after Initialize.
        /// </summary>
        public MDB_operatori(MDBApplication p_Application, int p_id)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }

        /// <summary>
        /// Fills the operator from a row already read, so no query by id is made.
        /// </summary>
        public MDB_operatori(MDBApplication p_Application, DataRow p_dr)
           : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_dr);
        }

        #endregion
    }
}
