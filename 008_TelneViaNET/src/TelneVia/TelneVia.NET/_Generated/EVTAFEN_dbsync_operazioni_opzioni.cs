/*
 * Maps one row of the dbsync_operazioni_opzioni table to an object, with its four columns declared
 * through EVTAFEN_DBColumn attributes and a constructor that fills them from a DataRow.
 */
using TelneVia;
using System.Data;
using System.Data.SqlTypes;

namespace TelneVia.dbsync
{
    [EVTAFEN_DBClass_Def(TableName = "dbsync_operazioni_opzioni")]
    public class EVTAFEN_dbsync_operazioni_opzioni : EVTAFEN_DBClass

    {
        #region Public Column Properties
        [EVTAFEN_DBColumn()]
        public int id { get; set; }

        [EVTAFEN_DBColumn()]
        public int id_operazione { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string nome { get; set; }

        [EVTAFEN_DBColumn(Size = 250)]
        public string valore { get; set; }
        #endregion

        #region Public Foreign Record Properties
        #endregion

        #region Public Constructors and Destructors
        public EVTAFEN_dbsync_operazioni_opzioni() { }
        /// <summary>
        /// Initialize(this) runs before Load_FromDB(p_dr), so loading always follows
        /// initialisation. The parameterless constructor calls neither, so the ints stay 0 and the
        /// strings stay null.
        /// </summary>
        public EVTAFEN_dbsync_operazioni_opzioni(EVTAFENApplication p_Application, DataRow p_dr) : base(p_Application) { Initialize(this); Load_FromDB(p_dr); }
        #endregion
    }


}
