/*
 * Maps rows of $$DOCCAT_DOCUMENT_TOKEN_DOCUMENTS, each holding an ID_TOKEN and a DOCUMENT_ID as
 * non-nullable integers under its own ID; both constructors call Initialize(this) after the base
 * constructor.
 */
using TelneVia;

namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$DOCCAT_DOCUMENT_TOKEN_DOCUMENTS")]
    public class EVTAFENDocumentTokenDocuments : EVTAFEN_DBClass
    {
        #region ==> Fields
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public int ID_TOKEN { get; set; }

        [EVTAFEN_DBColumn]
        public int DOCUMENT_ID { get; set; }
        #endregion


        public EVTAFENDocumentTokenDocuments() : base()
        {
            Initialize(this);
        }

        public EVTAFENDocumentTokenDocuments(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
