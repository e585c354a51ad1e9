/*
 * Maps rows of $$NOTES_REMINDERS_DESTINATARI, each holding an id_reminder and a nullable user_id
 * and group_id; EVTAFENNotes_Reminders.Destinatari builds these objects from rows filtered by
 * id_reminder.
 */
namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$NOTES_REMINDERS_DESTINATARI")]
    public class EVTAFENNotes_Reminders_Destinatari : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn]
        public int id_reminder { get; set; }

        [EVTAFEN_DBColumn]
        public int? user_id { get; set; }

        [EVTAFEN_DBColumn]
        public int? group_id { get; set; }

        #region Costruttori

        /// <summary>
        /// Does not call Initialize(this), unlike the two constructors below.
        /// </summary>
        public EVTAFENNotes_Reminders_Destinatari() : base() { }

        public EVTAFENNotes_Reminders_Destinatari(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public EVTAFENNotes_Reminders_Destinatari(EVTAFENApplication p_Application, int p_id) : base(p_Application)
        {
            Initialize(this);
            // Runs after Initialize(this) and loads the row with the given id.
            Load_FromDB(p_id);
        }

        #endregion
    }
}
