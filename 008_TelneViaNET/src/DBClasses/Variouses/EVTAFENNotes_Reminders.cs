/*
 * Maps rows of $$NOTES_REMINDERS keyed by ID and gives each reminder a lazily loaded list of
 * EVTAFENNotes_Reminders_Destinatari. The first read of Destinatari queries
 * $$NOTES_REMINDERS_DESTINATARI through the DbProvider of m_mdbApplication, filtering on this
 * reminder's ID, and caches the result. The application reaches this class only through the base
 * constructor that takes one.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;

namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "$$NOTES_REMINDERS", KeyFieldName = "ID")]
    public class EVTAFENNotes_Reminders : EVTAFEN_DBClass
    {
        /// <summary>
        /// Cache behind Destinatari; null means the recipients have not been loaded yet.
        /// </summary>
        private List<EVTAFENNotes_Reminders_Destinatari> m_Destinatari;

        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        [EVTAFEN_DBColumn]
        public int ID_Nota { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string Operatore { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime Data_Ora_Inserimento { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime Data_Ora_Reminder { get; set; }

        [EVTAFEN_DBColumn]
        public bool Email { get; set; }

        [EVTAFEN_DBColumn]
        public bool Centro_Notifiche { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string hf_id_job { get; set; }

        [EVTAFEN_DBColumn]
        public string DestinatariReminders { get; set; }

        [EVTAFEN_DBColumn]
        public int? quantita_anticipo { get; set; }

        [EVTAFEN_DBColumn]
        public int? tipologia_anticipo { get; set; }

        [EVTAFEN_DBColumn]
        public int? sezione { get; set; }

        public List<EVTAFENNotes_Reminders_Destinatari> Destinatari
        {
            get
            {
                // Rows are read only while the cache is null; an empty result still leaves an
                // empty list in place, so later reads do not query again, even if recipients have
                // since been added in the database.
                if (m_Destinatari == null)
                {
                    m_Destinatari = new List<EVTAFENNotes_Reminders_Destinatari>();
                    DbBaseProvider dbprovider = this.m_mdbApplication.DbProvider;

                    GetData_Par getDataPar = new GetData_Par();
                    getDataPar.TableName = "$$NOTES_REMINDERS_DESTINATARI";
                    // The integer ID goes straight into the filter text; for example, ID 42 gives
                    // id_reminder=42.
                    getDataPar.Filter = string.Format("id_reminder={0}", ID);

                    foreach (System.Data.DataRow dataRow in dbprovider.GetTableData(getDataPar).Rows)
                    {
                        // Each recipient is built with the same application as this reminder and
                        // filled from its row.
                        EVTAFENNotes_Reminders_Destinatari reminder = new EVTAFENNotes_Reminders_Destinatari(m_mdbApplication);
                        reminder.Load_FromDB(dataRow);
                        m_Destinatari.Add(reminder);
                    }
                }

                return m_Destinatari;
            }
            // Replaces the cache without writing anything to the database; assigning null makes
            // the next read query again.
            set
            {
                m_Destinatari = value;
            }
        }


        #region Costruttori

        /// <summary>
        /// Unlike the other two constructors, this one does not call Initialize(this).
        /// </summary>
        public EVTAFENNotes_Reminders() : base() { }
        
        public EVTAFENNotes_Reminders(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        public EVTAFENNotes_Reminders(EVTAFENApplication p_Application, int p_id) : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }

        #endregion
    }
}
