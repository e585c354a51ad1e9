/*
 * Maps rows of $$GridLayoutsCondivisi keyed by ID, each pairing an ID_Layout with a UserID; here
 * UserID is a plain int that cannot be null, unlike the nullable UserID of EVTAFENGridLayouts.
 */
using TelneVia;
using TelneVia.DbProviderModels;

namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$GridLayoutsCondivisi", KeyFieldName = "ID")]
    public class EVTAFENGridLayoutsCondivisi : EVTAFEN_DBClass
    {
        #region Fields

        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public int ID_Layout { get; set; }

        [EVTAFEN_DBColumn]
        public int UserID { get; set; }

        #endregion

        #region Costruttori

        public EVTAFENGridLayoutsCondivisi() : base()
        {
            Initialize(this);
        }

        public EVTAFENGridLayoutsCondivisi(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }


        #endregion
    }
}
