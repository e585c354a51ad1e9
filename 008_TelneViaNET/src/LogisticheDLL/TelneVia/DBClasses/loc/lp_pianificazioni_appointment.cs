/*
 * Supplies the planning entries that overlap a date range. SelectMethodHandler joins each entry
 * with its mission, program, operator and vehicle to get readable descriptions, applies optional
 * mission, vehicle and operator filters, and copies each row into an MDB_lp_pianificazioni. The
 * entries are collected in a BindingList subclass with a bulk add and a lookup by event id. The
 * query uses mdbApplication's DbProvider, set by the constructor taking an application.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.loc
{
    public class MDB_lp_pianificazioni_Appointment : MDB_AppointmentDataSource
    {
        public MDB_lp_pianificazioni_Appointment()
            : base()
        {
        }

        /// <summary>
        /// Keeps the application so SelectMethodHandler can reach its DbProvider.
        /// </summary>
        public MDB_lp_pianificazioni_Appointment(MDBApplication p_app) : base(p_app)
        {
            mdbApplication = p_app;
        }

        /// <summary>
        /// The filter arguments are strings applied only when non-empty, each converted through
        /// MDBUtilities.ToInt.
        /// </summary>
        public IEnumerable SelectMethodHandler(DateTime start, DateTime end, string id_missione, string id_mezzo, string id_operatore)
        {
            MDB_lp_pianificazioni_AppointmentListBase lista = new MDB_lp_pianificazioni_AppointmentListBase();
            StringBuilder filtroSQL = new StringBuilder();
            // desc_mezzo joins vehicle id and plate with " - ", e.g. "V12 - AB123CD", and
            // desc_operatore is surname then first name.
            filtroSQL.AppendLine("select lp_pianificazioni.*, lp_programmi.nome as desc_programma,concat(operatori.cognome,' ',operatori.nome) as desc_operatore, concat(p_anagraficamezzi.idveicolo,' - ',p_anagraficamezzi.targa) as desc_mezzo, missioni.nome as desc_missione ");
            filtroSQL.AppendLine("from lp_pianificazioni ");
            // All four joins are inner joins, so an entry whose mission, program, operator or
            // vehicle row is not found is left out. AppendLine puts each join on its own line,
            // which keeps them apart in the SQL.
            filtroSQL.AppendLine("join missioni on lp_pianificazioni.id_missione = missioni.id");
            filtroSQL.AppendLine("join lp_programmi on lp_programmi.id = lp_pianificazioni.id_programma");
            filtroSQL.AppendLine("join operatori on lp_pianificazioni.id_operatore = operatori.id");
            filtroSQL.AppendLine("join p_anagraficamezzi on lp_pianificazioni.id_mezzo = p_anagraficamezzi.id");
            // Overlap test: kept when INTERVALSTART is no later than end and INTERVALEND is no
            // earlier than start.
            filtroSQL.AppendFormat("where {2} <= {0} and {3} >= {1}", mdbApplication.DbProvider.ValidateValue(end), mdbApplication.DbProvider.ValidateValue(start), mdbApplication.DbProvider.ValidateName("INTERVALSTART"), mdbApplication.DbProvider.ValidateName("INTERVALEND"));
            if (!string.IsNullOrEmpty(id_missione))
            {
                filtroSQL.Append(" and lp_pianificazioni.id_missione = " + MDBUtilities.ToInt(id_missione));
            }
            if (!string.IsNullOrEmpty(id_mezzo))
            {
                filtroSQL.Append(" and lp_pianificazioni.id_mezzo = " + MDBUtilities.ToInt(id_mezzo));
            }
            if (!string.IsNullOrEmpty(id_operatore))
            {
                filtroSQL.Append(" and lp_pianificazioni.id_operatore = " + MDBUtilities.ToInt(id_operatore));
            }

            using (DataTable dt = mdbApplication.DbProvider.GetTableData(filtroSQL.ToString()))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MDB_lp_pianificazioni evento = new MDB_lp_pianificazioni();

                    // The appointment fields come from lp_pianificazioni.* in the select.
                    evento.ID = MDBUtilities.ToInt(dr["ID"]);
                    evento.START = MDBUtilities.ToDateTime(dr["START"]);
                    evento.END = MDBUtilities.ToDateTime(dr["END"]);
                    evento.DESCRIPTION = MDBUtilities.ToString(dr["DESCRIPTION"]);
                    evento.ALLDAY = MDBUtilities.ToBool(dr["ALLDAY"]);
                    evento.LABEL = MDBUtilities.ToInt(dr["LABEL"]);
                    evento.LOCATION = MDBUtilities.ToString(dr["LOCATION"]);
                    evento.RECURRENCEINFO = MDBUtilities.ToString(dr["RECURRENCEINFO"]);
                    evento.REMINDERINFO = MDBUtilities.ToString(dr["REMINDERINFO"]);
                    evento.SUBJECT = MDBUtilities.ToString(dr["SUBJECT"]);
                    evento.TYPE = MDBUtilities.ToInt(dr["TYPE"]);
                    evento.STATUS = MDBUtilities.ToInt(dr["STATUS"]);
                    // The descriptions and id_pianificazione are copied; id_programma,
                    // id_missione, id_mezzo and id_operatore are not set on the event.
                    evento.desc_programma = MDBUtilities.ToString(dr["desc_programma"]);
                    evento.desc_missione = MDBUtilities.ToString(dr["desc_missione"]);
                    evento.desc_mezzo = MDBUtilities.ToString(dr["desc_mezzo"]);
                    evento.desc_operatore = MDBUtilities.ToString(dr["desc_operatore"]);
                    evento.id_pianificazione = MDBUtilities.ToInt(dr["id_pianificazione"]);
                    lista.Add(evento);
                }
            }
            // With no matching rows the result is an empty list, not null.
            return lista;
        }
    }
    /// <summary>
    /// Class containing a BindingList of MDB_lp_pianificazioni objects.
    /// </summary>
    [Serializable]
    public class MDB_lp_pianificazioni_AppointmentListBase : BindingList<MDB_lp_pianificazioni>
    {
        /// <summary>
        /// Adds items one at a time through Add, so change notifications fire per item when they
        /// are enabled.
        /// </summary>
        public void AddRange(MDB_lp_pianificazioni_AppointmentListBase events)
        {
            foreach (MDB_lp_pianificazioni item in events)
            {
                Add(item);
            }
        }
        /// <summary>
        /// Linear search returning the index of the first item whose ID matches, or -1. eventId
        /// must be a boxed int, or the unboxing cast throws.
        /// </summary>
        public int GetEventIndex(object eventId)
        {
            for (int i = 0; i < this.Count; ++i)
            {
                if (this[i].ID == (int)eventId)
                    return i;
            }
            return -1;
        }
    }
}
