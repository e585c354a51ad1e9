/*
 * Maps a vehicle registry row and adds three lazily loaded, cached lists: its tags, its
 * constraints and the operators that meet those constraints. Tags are read from tags_entita using
 * this table's name and the string idveicolo; constraints are read from vincoli_mezzi using the
 * numeric id. OperatoriDisponibili and GetNumOperatoriDisponibili both turn each constraint into
 * an inner join on operator tags, so an operator is kept only if it has every required tag. The
 * first caches the rows; the second counts them afresh on each call but reuses the cached Vincoli.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace TelneVia.DBClasses.loc
{
    [MDB_DBClass_Def(TableName = "p_anagraficamezzi")]
    public class MDB_p_anagraficamezzi : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public string idveicolo { get; set; }
        [MDB_DBColumn]
        public int? categoria { get; set; }
        [MDB_DBColumn]
        public string descrizione { get; set; }
        [MDB_DBColumn]
        public string targa { get; set; }
        [MDB_DBColumn]
        public string marca { get; set; }
        [MDB_DBColumn]
        public string modello { get; set; }
        [MDB_DBColumn]
        public string attrezzature { get; set; }
        [MDB_DBColumn]
        public string societa { get; set; }
        [MDB_DBColumn]
        public string note { get; set; }
        [MDB_DBColumn]
        public string datainizio { get; set; }
        [MDB_DBColumn]
        public string datafine { get; set; }
        [MDB_DBColumn]
        public string immagine { get; set; }
        /// <summary>
        /// Null means not loaded yet; assigning null through the setter makes the next read query
        /// again.
        /// </summary>
        private List<MDB_tags_entita> m_tags;
        [JsonIgnore]
        public List<MDB_tags_entita> tags
        {
            get
            {
                // A null idveicolo caches an empty list without querying, so setting idveicolo
                // later loads nothing until the cache is reset to null.
                if (m_tags == null)
                {
                    m_tags = new List<MDB_tags_entita>();
                    if (idveicolo == null) return m_tags;
                    // The join with tags supplies nome_tag for each link, and the rows are ordered
                    // by tag name.
                    string Filter = string.Format(@"select tags_entita.id, tags_entita.id_tag, tags_entita.nome_tabella, tags_entita.chiave_entita,tags.nome as nome_tag from tags_entita join tags on tags.id = tags_entita.id_tag where tags_entita.nome_tabella = {0} and tags_entita.chiave_entita = {1} order by tags.nome", m_mdbApplication.DbProvider.ValidateValue(TableName), m_mdbApplication.DbProvider.ValidateValue(idveicolo.ToString()));
                    DataTable tmpDataTable = m_mdbApplication.DbProvider.GetTableData(Filter);

                    foreach (DataRow dr in tmpDataTable.Rows)
                    {
                        MDB_tags_entita tmp_tags_entita = new MDB_tags_entita(m_mdbApplication);
                        tmp_tags_entita.Load_FromDB(dr);
                        m_tags.Add(tmp_tags_entita);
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
        /// These two have no column attribute, unlike the mapped fields above.
        /// </summary>
        public bool rispetta_vincoli { get; set; }
        public int? num_vincoli { get; set; }


        private List<MDB_vincoli_mezzi> m_vincoli;
        [JsonIgnore]
        public List<MDB_vincoli_mezzi> Vincoli
        {
            get
            {
                if (m_vincoli == null)
                {
                    m_vincoli = new List<MDB_vincoli_mezzi>();
                    // Filters on the numeric id, whereas tags are matched on idveicolo.
                    DataTable tableVincoli = m_mdbApplication.DbProvider.GetTableData(new GetData_Par() { TableName = "vincoli_mezzi", Filter = "id_mezzo=" + m_mdbApplication.DbProvider.ValidateValue(id) });
                    foreach (DataRow drVincoli in tableVincoli.Rows)
                    {
                        MDB_vincoli_mezzi vincoli_mezzi = new MDB_vincoli_mezzi(m_mdbApplication);
                        vincoli_mezzi.Load_FromDB(drVincoli);
                        m_vincoli.Add(vincoli_mezzi);
                    }
                }
                return m_vincoli;
            }
            set
            {
                m_vincoli = value;
            }
        }


        private List<MDB_operatori> m_OperatoriDisponibili;
        [JsonIgnore]
        public List<MDB_operatori> OperatoriDisponibili
        {
            get
            {
                if (m_OperatoriDisponibili == null)
                {
                    m_OperatoriDisponibili = new List<MDB_operatori>();
                    StringBuilder sbSQLOperaoriVincoli = new StringBuilder();
                    sbSQLOperaoriVincoli.AppendLine(@"select operatori.* from operatori");

                    // Each constraint adds its own join alias (tag1, tag2 and so on). With two
                    // constraints requiring tags 5 and 9, an operator is returned only if it has
                    // one tags_entita row for tag 5 and another for tag 9. With no constraints the
                    // query returns every operator.
                    int Counter = 0;
                    foreach (MDB_vincoli_mezzi v in Vincoli)
                    {
                        Counter++;
                        // chiave_entita holds text, so the PostgreSQL ::integer cast is needed to
                        // compare it with operators.id. id_tag_operatore is an int and is written
                        // into the SQL as a bare number.
                        sbSQLOperaoriVincoli.AppendFormat(" join tags_entita tag{0} on operatori.id = tag{0}.chiave_entita::integer and tag{0}.nome_tabella = 'operatori' and tag{0}.id_tag = {1}", Counter, v.id_tag_operatore);
                    }


                    {
                        DataTable tmpDataTable = m_mdbApplication.DbProvider.GetTableData(sbSQLOperaoriVincoli.ToString());

                        foreach (DataRow dr in tmpDataTable.Rows)
                        {
                            MDB_operatori tmpOperatore = new MDB_operatori(m_mdbApplication);
                            tmpOperatore.Load_FromDB(dr);
                            m_OperatoriDisponibili.Add(tmpOperatore);
                        }
                    }
                }

                return m_OperatoriDisponibili;
            }
            set
            {
                m_OperatoriDisponibili = value;
            }
        }


        public MDB_p_anagraficamezzi() { }

        public MDB_p_anagraficamezzi(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDB_p_anagraficamezzi(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }

        public MDB_p_anagraficamezzi(MDBApplication p_Application, DataRow p_dr) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_dr);
        }

        /// <summary>
        /// Builds the same joins as OperatoriDisponibili but returns only the count, and queries
        /// again on every call. It still takes the constraints from the cached Vincoli list.
        /// </summary>
        public int GetNumOperatoriDisponibili()
        {
            StringBuilder sbSQLOperaoriVincoli = new StringBuilder();
            sbSQLOperaoriVincoli.AppendLine(@"select count(operatori.id) as num from operatori");

            int Counter = 0;
            foreach (MDB_vincoli_mezzi v in Vincoli)
            {
                Counter++;
                sbSQLOperaoriVincoli.AppendFormat(" join tags_entita tag{0} on operatori.id = tag{0}.chiave_entita::integer and tag{0}.nome_tabella = 'operatori' and tag{0}.id_tag = {1}", Counter, v.id_tag_operatore);
            }

            // ExecuteScalar returns the single num value, and Convert.ToInt32 turns it into an
            // int.
            return Convert.ToInt32(m_mdbApplication.DbProvider.ExecuteScalar(sbSQLOperaoriVincoli.ToString()));
        }
    }
}
