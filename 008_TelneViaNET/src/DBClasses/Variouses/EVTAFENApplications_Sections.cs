/*
 * Maps rows of the $$applications_sections table, each holding a name and an id_application under
 * its own id; both constructors call Initialize(this) once the base constructor has run.
 */
namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$applications_sections")]
    public class EVTAFENApplications_Sections : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn]
        public int id_application { get; set; }

        [EVTAFEN_DBColumn]
        public string name { get; set; }


        public EVTAFENApplications_Sections() : base()
        {
            Initialize(this);
        }

        public EVTAFENApplications_Sections(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
