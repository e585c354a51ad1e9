/*
 * Maps rows of $$DOCCAT_DOCUMENT_TOKEN: a TOKEN of up to 50 characters with the date and user that
 * created it, plus an expiry date and a use date.
 */
using TelneVia;
using System;

namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$DOCCAT_DOCUMENT_TOKEN")]
    public class EVTAFENDocumentToken : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string TOKEN { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime CREATION_DATE { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string CREATION_USER { get; set; }

        /// <summary>
        /// EXPIRACY_DATE and USED_DATE are nullable, unlike CREATION_DATE, so a row can exist with
        /// neither of them set.
        /// </summary>
        [EVTAFEN_DBColumn]
        public DateTime? EXPIRACY_DATE { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime? USED_DATE { get; set; }



        public EVTAFENDocumentToken() : base()
        {
            Initialize(this);
        }

        public EVTAFENDocumentToken(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

    }
}
