/*
 * Maps rows of dbsync_tipi_operazione, each with a nome and a codice of up to 50 characters. The
 * parameterless constructor does nothing, while the other binds an application, calls
 * Initialize(this) and then loads the row with p_id.
 */
namespace TelneVia.dbsync
{
    [EVTAFEN_DBClass_Def(TableName = "dbsync_tipi_operazione")]
    public class EVTAFEN_dbsync_tipi_operazioni : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string nome { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string codice { get; set; }




        public EVTAFEN_dbsync_tipi_operazioni()
        {
        }

        public EVTAFEN_dbsync_tipi_operazioni(EVTAFENApplication p_Application, int p_id)
            : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id);
        }
    }
}
