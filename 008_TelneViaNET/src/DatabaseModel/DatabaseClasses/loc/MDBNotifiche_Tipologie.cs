/*
 * Maps a notification category: a description, the source table its notifications refer to, a url
 * template, message text, an icon and an optional status-bar flag. Besides loading by id, a
 * category can be looked up by its table name.
 */
using TelneVia.DbProviderModels;
using System.Data;

namespace TelneVia
{
    [MDB_DBClass_Def(TableName = "$$notifiche_tipologie")]
    public class MDBNotifiche_Tipologie : MDB_DBClass
    {    
        [MDB_DBColumn]
        public int id { get; set; }
        [MDB_DBColumn(Size=250)]
        public string descrizione { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string nometabella { get; set; }
        [MDB_DBColumn(Size = 250)]
        public string url { get; set; }
        [MDB_DBColumn]
        public string testo_notifica { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string icona { get; set; }
        [MDB_DBColumn]
        public bool? visualizza_in_barra_stato { get; set; }

        public MDBNotifiche_Tipologie() { }
        public MDBNotifiche_Tipologie(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public MDBNotifiche_Tipologie(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }

        /// <summary>
        /// Filters the category table on nometabella and loads the first row the provider returns.
        /// With no match it returns right after Initialize, leaving every field at its default.
        /// </summary>
        public MDBNotifiche_Tipologie(MDBApplication p_Application, string p_nomeTabella):base(p_Application)
        {
            this.Initialize(this);
            DataTable TableData = this.m_mdbApplication.DbProvider.GetTableData(new GetData_Par() { TableName = this.TableName, Filter = "nometabella =" + this.m_mdbApplication.DbProvider.ValidateValue(p_nomeTabella) });
            if (!TableData.HasRows()) return;
            this.Load_FromDB(TableData.Rows[0]);
        }
    }
}
