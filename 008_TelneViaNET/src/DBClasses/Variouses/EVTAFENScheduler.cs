using TelneVia.DbProviderModels;
using System;

namespace TelneVia.DBClasses
{
    /// <summary>
    /// Serializable and without an EVTAFEN_DBClass_Def attribute; neither constructor calls
    /// Initialize(this), unlike the other DB classes here.
    /// </summary>
    [Serializable]
    public class EVTAFEN_AppointmentBase : EVTAFEN_DBClass
    {
        #region COSTANTI
        /// <summary>
        /// Names the ID property as text; keep the two in step if ID is renamed.
        /// </summary>
        public const string m_IDFieldName = "ID";
        #endregion
        #region CAMPI
        /// <summary>
        /// Data di inizio dell'apppuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public DateTime START { get; set; }
        /// <summary>
        /// Data di fine dell'apppuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public DateTime END { get; set; }
        /// <summary>
        /// Corpo dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public string SUBJECT { get; set; }
        /// <summary>
        /// Stato dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public int STATUS { get; set; }
        /// <summary>
        /// Descrizione dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// Etichetta dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public int LABEL { get; set; }
        /// <summary>
        /// Locazione dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public string LOCATION { get; set; }
        /// <summary>
        /// indica se l'appuntamento ha durata di una giornata
        /// </summary>
        [EVTAFEN_DBColumn]
        public bool ALLDAY { get; set; }
        /// <summary>
        /// Indica il tipo di appuntamento (appuntamento da usare o di stato)
        /// </summary>
        [EVTAFEN_DBColumn]
        public int TYPE { get; set; }
        /// <summary>
        /// Sringa di ricorrenza dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public string RECURRENCEINFO { get; set; }
        /// <summary>
        /// Stringa di descrizione del reminder associato all'appuntamento nel caso in cui ce ne sia uno
        /// </summary>
        [EVTAFEN_DBColumn]
        public string REMINDERINFO { get; set; }
        /// <summary>
        /// Utente proprietario dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public int OWNERID { get; set; }
        /// <summary>
        /// ID dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public int ID { get; set; }

        /// <summary>
        /// Indica l'utente di applicazione che ha creato l'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public string CREATO_DA { get; set; }

        /// <summary>
        /// Data e ora dell'ultima modifica dell'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public DateTime DATAORA_ULTIMA_MODIFICA { get; set; }

        /// <summary>
        /// Indica l'utente di applicazione che per ultimo ha modificato l'appuntamento
        /// </summary>
        [EVTAFEN_DBColumn]
        public string OPERATORE_ULTIMA_MODIFICA { get; set; }

        [EVTAFEN_DBColumn]
        public DateTime INTERVALSTART { get; set; }
        [EVTAFEN_DBColumn]
        public DateTime INTERVALEND { get; set; }
        #endregion
        #region COSTRUTTORI

        public EVTAFEN_AppointmentBase()
        {

        }

        public EVTAFEN_AppointmentBase(EVTAFENApplication p_Application) : base(p_Application)
        {
        }
        #endregion
    }

    /// <summary>
    /// A BindingList, so Add, RemoveAt and Insert raise ListChanged for any bound control.
    /// </summary>
    [Serializable]
    public class EVTAFEN_AppointmentListBase : System.ComponentModel.BindingList<EVTAFEN_AppointmentBase>
    {
        /// <summary>
        /// Items are added one at a time, so one ListChanged fires per item. Passing the list to
        /// itself throws, because the list changes while it is being enumerated.
        /// </summary>
        public void AddRange(EVTAFEN_AppointmentListBase events)
        {
            foreach (EVTAFEN_AppointmentBase customEvent in events)
            {
                this.Add(customEvent);
            }
        }
        /// <summary>
        /// Linear scan returning the first index whose ID matches, or -1. eventId must be a boxed
        /// int: another type makes the cast throw InvalidCastException, and null throws
        /// NullReferenceException. Example: IDs [5,7,7] give GetEventIndex(7) = 1.
        /// </summary>
        public int GetEventIndex(object eventId)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (base[i].ID == (int)eventId)
                {
                    return i;
                }
            }
            return -1;
        }

        public EVTAFEN_AppointmentListBase()
        {

        }
    }

    /// <summary>
    /// Non in uso. E' la classe che è stata utilizzata per la prima implementazione dello scheduler di EVTAFEN.
    /// </summary>
    public class EVTAFEN_AppointmentDataSource
    {
        /// <summary>
        /// Elenco degli appuntamenti presenti
        /// </summary>
        public EVTAFEN_AppointmentListBase events;

        /// <summary>
        /// Applicazione di riferimento
        /// </summary>
        public EVTAFENApplication mdbApplication;

        /// <summary>
        /// Costruttore con elenco di appuntamenti
        /// </summary>
        /// <param name="events"></param>
        public EVTAFEN_AppointmentDataSource(EVTAFEN_AppointmentListBase events)
        {
            // The list is kept by reference, so later changes to the caller's list show here. A
            // null list is accepted; Count and the handlers then throw NullReferenceException.
            this.events = events;
        }

        /// <summary>
        /// Costruttore con applicazione
        /// </summary>
        /// <param name="p_App"></param>
        public EVTAFEN_AppointmentDataSource(EVTAFENApplication p_App) : this(new EVTAFEN_AppointmentListBase())
        {
            // The chained constructor runs first, so events is already a new empty list when the
            // application is stored.
            mdbApplication = p_App;
        }

        /// <summary>
        /// Costruttore vuoto
        /// </summary>
        public EVTAFEN_AppointmentDataSource() : this(new EVTAFEN_AppointmentListBase())
        { }

        /// <summary>
        /// Elenco degli appuntamenti caricati
        /// </summary>
        public EVTAFEN_AppointmentListBase Events
        {
            get { return events; }
            set { events = value; }
        }
        #region Methods


        /// <summary>
        /// Ottiene il numero di eventi caricati
        /// </summary>
        public int Count
        {
            get { return Events.Count; }
        }

        /// <summary>
        ///     Metodo per l'inserimento di appuntamenti
        /// </summary>
        /// <param name="customEvent"></param>
        /// <returns>Identificativo dell'appuntamento inserito</returns>
        public object InsertMethodHandler(EVTAFEN_AppointmentBase customEvent)
        {
            // The ID is the object's hash code, not a database key; it is written to the event and
            // also returned boxed.
            object result = customEvent.GetHashCode();
            customEvent.ID = (int)result;
            Events.Add(customEvent);
            return result;
        }

        /// <summary>
        ///     Metodo per l'eliminazione di appuntamenti
        /// </summary>
        /// <param name="customEvent"></param>
        public void DeleteMethodHandler(EVTAFEN_AppointmentBase customEvent)
        {
            // Events are matched by ID, not by reference; only the first match is removed, and an
            // unknown ID does nothing.
            int index = Events.GetEventIndex(customEvent.ID);
            if (index >= 0)
            {
                Events.RemoveAt(index);
            }
        }

        /// <summary>
        ///     Metodo per l'aggiornamento di appuntamenti
        /// </summary>
        /// <param name="customEvent"></param>
        public void UpdateMethodHandler(EVTAFEN_AppointmentBase customEvent)
        {
            int index = Events.GetEventIndex(customEvent.ID);
            if (index >= 0)
            {
                // Remove then Insert at the same index keeps the event's position. Only the first
                // event with that ID is replaced, and an unknown ID is ignored rather than added.
                Events.RemoveAt(index);
                Events.Insert(index, customEvent);
            }
        }
        /// <summary>
        /// Metodo per recuperare l'ID dell'ultimo elemento inserito
        /// </summary>
        /// <returns>Identificativo dell'ultimo elemento inserito</returns>
        public object ObtainLastInsertedId()
        {
            // With 0 events this returns null; with 3 it reads Events[2]. Add appends, so right
            // after InsertMethodHandler this equals the value it returned.
            if (Count < 1)
                return null;
            return Events[Count - 1].ID;
        }
        #endregion
    }
}
