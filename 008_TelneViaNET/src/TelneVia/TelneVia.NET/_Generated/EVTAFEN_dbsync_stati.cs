/*
 * Maps one dbsync_stati row, holding an id and a nome.
 */
using TelneVia;
using System.Data.SqlTypes;

namespace TelneVia.dbsync
{
    [EVTAFEN_DBClass_Def(TableName = "dbsync_stati")]
    public class EVTAFEN_dbsync_stati : EVTAFEN_DBClass

    {
        #region Public Column Properties
        [EVTAFEN_DBColumn()]
        public int id { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string nome { get; set; }
        #endregion

        #region Public Foreign Record Properties
        #endregion

        #region Public Constructors and Destructors
        public EVTAFEN_dbsync_stati() { }
        /// <summary>
        /// EVTAFEN_dbsync_sessioni.Stato calls this constructor with its id_stato, so the row is
        /// read as soon as the object is built.
        /// </summary>
        public EVTAFEN_dbsync_stati(EVTAFENApplication p_Application, int p_id) : base(p_Application) { Initialize(this); Load_FromDB(p_id, null); }
        #endregion
    }


}
