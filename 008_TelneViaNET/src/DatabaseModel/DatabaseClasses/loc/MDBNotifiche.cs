/*
 * Maps a notification row (category id, record key, text, creator and two delivery flags) and adds
 * two lazily computed values. Tipologia loads the category row on first read and caches it.
 * ParsedUrl is also cached: it takes that category's url template and table name, fetches the row
 * whose primary key equals record_key, and replaces each $column$ token with that row's value.
 * Both caches keep their first result, so later changes to id_tipologia or record_key are not
 * picked up.
 */
using System;
using System.Data;
using System.Linq;

namespace TelneVia
{
    [MDB_DBClass_Def(TableName = "$$notifiche")]
    public class MDBNotifiche : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn]
        public int id_tipologia { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string record_key { get; set; }
        [MDB_DBColumn]
        public string testo { get; set; }
        [MDB_DBColumn]
        public DateTime data_ora_creazione { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string operatore_creazione { get; set; }
        [MDB_DBColumn]
        public bool email { get; set; }
        [MDB_DBColumn]
        public bool centro_notifiche { get; set; }

        private MDBNotifiche_Tipologie m_Tipologia;
        /// <summary>
        /// Built from id_tipologia on first read and then reused, so changing id_tipologia
        /// afterwards leaves the previously loaded category in place.
        /// </summary>
        public MDBNotifiche_Tipologie Tipologia
        {
            get
            {
                if (m_Tipologia == null)
                {
                    m_Tipologia = new MDBNotifiche_Tipologie(m_mdbApplication, this.id_tipologia);
                }
                return m_Tipologia;
            }
        }
		public MDBNotifiche() { }

        public MDBNotifiche(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
		public MDBNotifiche(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }


        /// <summary>
        /// Returns the category url with each $FieldName$ token filled from the source record; a
        /// template ending in /$codice$ and a row where codice is 42 gives a url ending in /42. The
        /// result is an empty string when the template is empty, when no row matches, or on any
        /// exception. That includes a source table with no primary key column, where FirstOrDefault
        /// yields null and reading FieldName throws.
        /// </summary>
        private string Get_Notifica_Parsed_Url()
        {
            string url = "";
            try
            {
                if (String.IsNullOrEmpty(this.Tipologia.url)) return url;
                MDBTable tableOrigine = m_mdbApplication.GetTable(this.Tipologia.nometabella);
                string KeyNameTableOrigine = tableOrigine.GetColumns().Where(x => x.Real_PrimaryKey).FirstOrDefault().FieldName;
                string SQL = String.Format(@"select * from {0} where {1} = {2} ", m_mdbApplication.DbProvider.ValidateName(tableOrigine.Name),
                                                                               m_mdbApplication.DbProvider.ValidateName(KeyNameTableOrigine),
                                                                               m_mdbApplication.DbProvider.ValidateValue(this.record_key)
                                                                               );
                DataTable tmpDataTable = this.m_mdbApplication.DbProvider.GetTableData(SQL);
                if (tmpDataTable.HasRows())
                {
                    DataRow DR = tmpDataTable.Rows[0];
                    url = this.Tipologia.url;
                    foreach (MDBColumn col in tableOrigine.GetColumns())
                    {
                        // Every column of the source table is tried in turn, so a token naming a
                        // column that table lacks stays in the url unchanged.
                        url = url.Replace("$" + col.FieldName + "$", MDBUtilities.ToString(DR[col.FieldName]));
                    }
                }
                return url;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private string m_ParsedUrl;
        public string ParsedUrl { 
            get {
                // Null means not computed yet; an empty string from a failed lookup is cached like
                // any other result, so the lookup is not retried.
                if (this.m_ParsedUrl == null)
                {
                    m_ParsedUrl = this.Get_Notifica_Parsed_Url();
                }
                return m_ParsedUrl;
            }
        }
    }
}
