/*
 * Maps rows of the $$CONFIG table: a nome and valore pair, optionally tied to an applicationname,
 * an id_application, an id_application_section and a client_config flag, with free text in note.
 */
namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$CONFIG")]
    public class EVTAFENConfig : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn(Size = 150)]
        public string nome { get; set; }

        [EVTAFEN_DBColumn]
        public string valore { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string applicationname { get; set; }

        [EVTAFEN_DBColumn]
        public bool? client_config { get; set; }

        [EVTAFEN_DBColumn]
        public int? id_application { get; set; }

        [EVTAFEN_DBColumn]
        public int? id_application_section { get; set; }

        [EVTAFEN_DBColumn]
        public string note { get; set; }


        /// <summary>
        /// The only property here without EVTAFEN_DBColumn, so it is not declared as a column;
        /// nothing in this class fills it.
        /// </summary>
        public string sectionName { get; set; }


        public EVTAFENConfig() : base()
        {
            Initialize(this);
        }

        public EVTAFENConfig(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
