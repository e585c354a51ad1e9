/*
 * Maps rows of $$MultiSelect keyed by ID, each holding NomeTabella, NomeCampo, FromKey and ToKey
 * as strings with no Size given; both constructors call Initialize(this) after the base
 * constructor.
 */
using TelneVia;

namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$MultiSelect", KeyFieldName = "ID")]
    public class EVTAFENMultiselect : EVTAFEN_DBClass
    {
        #region Fields

        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public string NomeTabella { get; set; }

        [EVTAFEN_DBColumn]
        public string NomeCampo { get; set; }

        [EVTAFEN_DBColumn]
        public string FromKey { get; set; }

        [EVTAFEN_DBColumn]
        public string ToKey { get; set; }


        #endregion

        #region Costruttori

        public EVTAFENMultiselect() : base()
        {
            Initialize(this);
        }

        public EVTAFENMultiselect(EVTAFENApplication application) : base(application)
        {
            Initialize(this);
        }

        #endregion
    }
}
