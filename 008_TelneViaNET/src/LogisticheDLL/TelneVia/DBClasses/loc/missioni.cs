/*
 * Table class for missions, with lazily loaded related data: the mission's tags, its constraints,
 * and the vehicles that meet those constraints. Each lazy list is filled from the database on
 * first read and cached until its setter replaces it. MezziDisponibili and GetNumMezziDisponibili
 * both read Vincoli first and turn each constraint into a join, so both trigger its load.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "missioni")]
    public class MDB_missioni : MDB_DBClass
    {
        /// <summary>
        /// Caches behind tags, Vincoli and MezziDisponibili; null means not yet loaded.
        /// </summary>
        private List<MDB_tags_entita> m_tags = null;
        private List<MDB_vincoli_missioni> m_vincoli = null;
        private List<MDB_p_anagraficamezzi> m_MezziDisponibili = null;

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
        public string descrizione
        {
            get;
            set;
        }

        [MDB_DBColumn()]
        public DateTime? esportato
        {
            get;
            set;
        }

        [MDB_DBColumn()]
        public int? tipo
        {
            get;
            set;
        }

        [MDB_DBColumn()]
        public bool? esporta_lato
        {
            get;
            set;
        }

        [MDB_DBColumn()]
        public bool? esporta_poi
        {
            get;
            set;
        }

        [MDB_DBColumn()]
        public bool? esporta_servizio
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public DateTime? data_fine
        {
            get;
            set;
        }
        [MDB_DBColumn()]
        public int? parent
        {
            get;
            set;
        }
        /// <summary>
        /// Carries no column attribute, unlike the fields above.
        /// </summary>
        public int? num_vincoli
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the tag links whose table name is "missioni" and whose key is this id as text,
        /// with the tag name joined in, ordered by that name. Setting null makes the next read
        /// query again.
        /// </summary>
        public List<MDB_tags_entita> tags
        {
            get
            {
                if (m_tags == null)
                {
                    m_tags = new List<MDB_tags_entita>();
                    string sql = string.Format("select tags_entita.id, tags_entita.id_tag, tags_entita.nome_tabella, tags_entita.chiave_entita,tags.nome as nome_tag from tags_entita join tags on tags.id = tags_entita.id_tag where tags_entita.nome_tabella = {0} and tags_entita.chiave_entita = {1} order by tags.nome", m_mdbApplication.DbProvider.ValidateValue("missioni"), m_mdbApplication.DbProvider.ValidateValue(id.ToString()));
                    DataTable dt = m_mdbApplication.DbProvider.GetTableData(sql);
                    foreach (DataRow dr in dt.Rows)
                    {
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

        /// <summary>
        /// Loads the vincoli_missioni rows whose id_missione equals this id. The result is cached,
        /// so later changes in the table are not seen until the setter replaces it.
        /// </summary>
        public List<MDB_vincoli_missioni> Vincoli
        {
            get
            {
                if (m_vincoli == null)
                {
                    m_vincoli = new List<MDB_vincoli_missioni>();
                    DataTable dt = m_mdbApplication.DbProvider.GetTableData(new GetData_Par() { TableName = "vincoli_missioni", Filter = "id_missione=" + m_mdbApplication.DbProvider.ValidateValue(id) });
                    foreach (DataRow dr in dt.Rows)
                    {
                        MDB_vincoli_missioni vincolo = new MDB_vincoli_missioni(m_mdbApplication);
                        vincolo.Load_FromDB(dr);
                        m_vincoli.Add(vincolo);
                    }

                }
                return m_vincoli;
            }
            set
            {
                m_vincoli = value;
            }
        }

        /// <summary>
        /// Returns the vehicles carrying the tag of every constraint. With no constraints, no join
        /// is added and every vehicle is returned.
        /// </summary>
        public List<MDB_p_anagraficamezzi> MezziDisponibili
        {
            get
            {
                if (m_MezziDisponibili == null)
                {
                    m_MezziDisponibili = new List<MDB_p_anagraficamezzi>();
                    StringBuilder filtroSQL = new StringBuilder();
                    filtroSQL.AppendLine("select p_anagraficamezzi.* from p_anagraficamezzi");
                    int tagcount = 0;
                    // Aliases start at tag1 here because the counter is raised before use. Two
                    // constraints with id_tag_mezzo 4 and 9 add joins tag1 on 4 and tag2 on 9.
                    foreach (MDB_vincoli_missioni v in this.Vincoli)
                    {
                        tagcount += 1;
                        filtroSQL.AppendFormat(" join tags_entita tag{0} on p_anagraficamezzi.idveicolo = tag{0}.chiave_entita and tag{0}.nome_tabella = 'p_anagraficamezzi' and tag{0}.id_tag = {1}", tagcount, v.id_tag_mezzo);
                    }

                    // Each row fills one MDB_p_anagraficamezzi through Load_FromDB.
                    DataTable dt = m_mdbApplication.DbProvider.GetTableData(filtroSQL.ToString());
                    foreach (DataRow dr in dt.Rows)
                    {
                        MDB_p_anagraficamezzi mezzo = new MDB_p_anagraficamezzi(m_mdbApplication);
                        mezzo.Load_FromDB(dr);
                        m_MezziDisponibili.Add(mezzo);
                    }
                }
                return m_MezziDisponibili;
            }
            set
            {
                m_MezziDisponibili = value;
            }
        }
        #region === Constructors ===

        public MDB_missioni()
        {
        }
        public MDB_missioni(MDBApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_missioni(MDBApplication p_Application, int p_id)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }

        public MDB_missioni(MDBApplication p_Application, DataRow p_dr)
           : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_dr);
        }
        #endregion

        /// <summary>
        /// Builds the same joins as MezziDisponibili but counts the matches instead of loading
        /// them. The count is not cached, so each call runs a query.
        /// </summary>
        public int GetNumMezziDisponibili()
        {
            StringBuilder filtroSQL = new StringBuilder();
            filtroSQL.AppendLine("select count(p_anagraficamezzi.id) as num from p_anagraficamezzi");
            int tagcount = 0;
            foreach (MDB_vincoli_missioni v in this.Vincoli)
            {
                tagcount += 1;
                filtroSQL.AppendFormat(" join tags_entita tag{0} on p_anagraficamezzi.idveicolo = tag{0}.chiave_entita and tag{0}.nome_tabella = 'p_anagraficamezzi' and tag{0}.id_tag = {1}", tagcount, v.id_tag_mezzo);
            }
            // ExecuteScalar returns the single count value, which is converted to int.
            return Convert.ToInt32(m_mdbApplication.DbProvider.ExecuteScalar(filtroSQL.ToString()));
        }
    }
}
