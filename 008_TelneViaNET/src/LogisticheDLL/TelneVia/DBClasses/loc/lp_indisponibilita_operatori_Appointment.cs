/*
 * Supplies the operator unavailabilities that overlap a date range. SelectMethodHandler builds one
 * SQL query joining unavailabilities with operators and unavailability types, and narrows it with
 * optional tag, type and operator filters. It copies each result row into an
 * MDB_lp_indisponibilita_operatori, collected in a BindingList subclass with a bulk add and a
 * lookup by event id. The query uses mdbApplication's DbProvider, which the constructor taking an
 * application assigns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.loc
{
    public class MDB_lp_indisponibilita_operatori_Appointment : MDB_AppointmentDataSource
    {
        public MDB_lp_indisponibilita_operatori_Appointment()
            : base()
        {
        }

        /// <summary>
        /// Keeps the application so SelectMethodHandler can reach its DbProvider.
        /// </summary>
        public MDB_lp_indisponibilita_operatori_Appointment(MDBApplication p_app) : base(p_app)
        {
            mdbApplication = p_app;
        }

        /// <summary>
        /// Unlike the vehicle version there is no category filter. The string arguments are applied
        /// only when non-empty, each converted through MDBUtilities.ToInt.
        /// </summary>
        public IEnumerable SelectMethodHandler(DateTime start, DateTime end, string tags, string tipoindisp, string id_operatore)
        {
            LP_Indisp_Operatori_AppointmentListBase lista = new LP_Indisp_Operatori_AppointmentListBase();
            StringBuilder filtroSQL = new StringBuilder();
            // desc_operatore is built as surname, space, first name, e.g. "Rossi Mario".
            filtroSQL.AppendLine("select lp_indisponibilita_operatori.*,concat(operatori.cognome,' ',operatori.nome) as desc_operatore ,lp_tipi_indisponibilita_operatori.descrizione as desc_tipo_indisponibilita,lp_tipi_indisponibilita_operatori.color as colore_tipo_indisponibilita ");
            filtroSQL.AppendLine("from lp_indisponibilita_operatori join operatori on lp_indisponibilita_operatori.id_operatore = operatori.id join lp_tipi_indisponibilita_operatori on lp_tipi_indisponibilita_operatori.id = lp_indisponibilita_operatori.id_tipo_indisponibilita ");
            if (!string.IsNullOrEmpty(tags))
            {
                int tagcount = 0;
                // Each tag adds an inner join keyed on operatori.id and the table name
                // 'operatori', the same key MDB_operatori.tags reads. An operator is kept only if
                // it carries every tag; for example, "2,5" joins tag0 on id_tag 2 and tag1 on
                // id_tag 5.
                foreach (string tag in tags.Split(','))
                {
                    filtroSQL.AppendFormat("join tags_entita tag{0} on operatori.id = tag{0}.chiave_entita and tag{0}.nome_tabella = 'operatori' and tag{0}.id_tag = {1} ", tagcount, MDBUtilities.ToInt(tag));
                    tagcount += 1;
                }
            }
            // Same overlap test as for vehicles: kept when INTERVALSTART is no later than end and
            // INTERVALEND is no earlier than start. The trailing space lets the next condition
            // follow directly.
            filtroSQL.AppendFormat("where {2} <= {0} and {3} >= {1} ", mdbApplication.DbProvider.ValidateValue(end), mdbApplication.DbProvider.ValidateValue(start), mdbApplication.DbProvider.ValidateName("INTERVALSTART"), mdbApplication.DbProvider.ValidateName("INTERVALEND"));
            if (!string.IsNullOrEmpty(tipoindisp))
            {
                filtroSQL.Append("and lp_indisponibilita_operatori.id_tipo_indisponibilita = " + MDBUtilities.ToInt(tipoindisp));
            }
            if (!string.IsNullOrEmpty(id_operatore))
            {
                filtroSQL.Append(" and lp_indisponibilita_operatori.id_operatore = " + MDBUtilities.ToInt(id_operatore));
            }

            // The DataTable is disposed after the loop; each event is copied out of its row first.
            using (DataTable dt = mdbApplication.DbProvider.GetTableData(filtroSQL.ToString()))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MDB_lp_indisponibilita_operatori evento = new MDB_lp_indisponibilita_operatori();

                    // The appointment fields come from lp_indisponibilita_operatori.* in the
                    // select.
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
                    evento.id_operatore = MDBUtilities.ToInt(dr["id_operatore"]);
                    evento.id_tipo_indisponibilita = MDBUtilities.ToInt(dr["id_tipo_indisponibilita"]);
                    // Fixed rather than read, marking these events as operator unavailabilities.
                    evento.entita = "operatore";
                    evento.desc_entita = MDBUtilities.ToString(dr["desc_operatore"]);
                    evento.desc_tipo_indisponibilita = MDBUtilities.ToString(dr["desc_tipo_indisponibilita"]);
                    evento.colore_tipo_indisponibilita = MDBUtilities.ToString(dr["colore_tipo_indisponibilita"]);
                    lista.Add(evento);
                }
            }
            // With no matching rows the result is an empty list, not null.
            return lista;
        }
    }
    /// <summary>
    /// Class containing a BindingList of MDB_lp_indisponibilita_operatori objects.
    /// </summary>
    [Serializable]
    public class LP_Indisp_Operatori_AppointmentListBase : BindingList<MDB_lp_indisponibilita_operatori>
    {
        /// <summary>
        /// Adds items one at a time through Add, so change notifications fire per item when they
        /// are enabled.
        /// </summary>
        public void AddRange(LP_Indisp_Operatori_AppointmentListBase events)
        {
            foreach (MDB_lp_indisponibilita_operatori item in events)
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
