/*
 * Supplies the vehicle unavailabilities that overlap a date range. SelectMethodHandler builds one
 * SQL query joining unavailabilities with the vehicle registry and their types, and narrows it
 * with optional tag, type, category and vehicle filters. It copies each result row into an
 * MDB_lp_indisponibilita_mezzi and collects these in a BindingList subclass that adds a bulk add
 * and a lookup by event id. The query runs through mdbApplication's DbProvider, which the
 * constructor taking an application assigns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.loc
{
    public class MDB_lp_indisponibilita_mezzi_Appointment : MDB_AppointmentDataSource
    {
        public MDB_lp_indisponibilita_mezzi_Appointment()
            : base()
        {
        }

        /// <summary>
        /// Keeps the application so SelectMethodHandler can reach its DbProvider.
        /// </summary>
        public MDB_lp_indisponibilita_mezzi_Appointment(MDBApplication p_app) : base(p_app)
        {
            mdbApplication = p_app;
        }

        /// <summary>
        /// start and end bound the requested range. The other arguments arrive as strings; each is
        /// applied only when non-empty and is turned into a number through MDBUtilities.ToInt
        /// before it is put in the SQL.
        /// </summary>
        public IEnumerable SelectMethodHandler(DateTime start, DateTime end, string tags, string tipoindisp, string categoriamezzo, string id_mezzo)
        {
            LP_Indisp_Mezzi_AppointmentListBase lista = new LP_Indisp_Mezzi_AppointmentListBase();
            StringBuilder filtroSQL = new StringBuilder();
            // Aliases desc_veicolo, desc_tipo_indisponibilita and colore_tipo_indisponibilita are
            // the names the row loop reads below.
            filtroSQL.AppendLine("select lp_indisponibilita_mezzi.*,p_anagraficamezzi.idveicolo,p_anagraficamezzi.descrizione as desc_veicolo,p_anagraficamezzi.targa,lp_tipi_indisponibilita_mezzi.descrizione as desc_tipo_indisponibilita,lp_tipi_indisponibilita_mezzi.color as colore_tipo_indisponibilita ");
            filtroSQL.AppendLine("from lp_indisponibilita_mezzi join p_anagraficamezzi on lp_indisponibilita_mezzi.id_mezzo = p_anagraficamezzi.id join lp_tipi_indisponibilita_mezzi on lp_tipi_indisponibilita_mezzi.id = lp_indisponibilita_mezzi.id_tipo_indisponibilita ");
            if (!string.IsNullOrEmpty(tags))
            {
                int tagcount = 0;
                // Each tag adds its own inner join with aliases tag0, tag1 and so on, so a vehicle
                // is kept only if it carries every listed tag. For example, "3,7" joins tag0 on
                // id_tag 3 and tag1 on id_tag 7.
                foreach (string tag in tags.Split(','))
                {
                    filtroSQL.AppendFormat(" join tags_entita tag{0} on p_anagraficamezzi.idveicolo = tag{0}.chiave_entita and tag{0}.nome_tabella = 'p_anagraficamezzi' and tag{0}.id_tag = {1}", tagcount, MDBUtilities.ToInt(tag));
                    tagcount += 1;
                }
            }
            // Overlap test: an interval is kept when INTERVALSTART is no later than end and
            // INTERVALEND is no earlier than start. For a range from day 1 to day 5, an interval
            // from day 4 to day 8 passes and one from day 6 to day 8 does not. Names go through
            // ValidateName and dates through ValidateValue.
            filtroSQL.AppendFormat(" where {2} <= {0} and {3} >= {1}", mdbApplication.DbProvider.ValidateValue(end), mdbApplication.DbProvider.ValidateValue(start), mdbApplication.DbProvider.ValidateName("INTERVALSTART"), mdbApplication.DbProvider.ValidateName("INTERVALEND"));
            if (!string.IsNullOrEmpty(tipoindisp))
            {
                // Extra conditions are appended with a leading " and" because the where clause
                // already exists.
                filtroSQL.Append(" and lp_indisponibilita_mezzi.id_tipo_indisponibilita = " + MDBUtilities.ToInt(tipoindisp));
            }
            if (!string.IsNullOrEmpty(categoriamezzo))
            {
                filtroSQL.Append(" and p_anagraficamezzi.categoria = " + MDBUtilities.ToInt(categoriamezzo));
            }
            if (!string.IsNullOrEmpty(id_mezzo))
            {
                filtroSQL.Append(" and lp_indisponibilita_mezzi.id_mezzo = " + MDBUtilities.ToInt(id_mezzo));
            }


            // The DataTable is disposed at the end of the block; each event is copied out of its
            // row first.
            using (DataTable dt = mdbApplication.DbProvider.GetTableData(filtroSQL.ToString()))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MDB_lp_indisponibilita_mezzi evento = new MDB_lp_indisponibilita_mezzi();

                    // The appointment fields come from lp_indisponibilita_mezzi.* in the select.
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
                    evento.id_mezzo = MDBUtilities.ToInt(dr["id_mezzo"]);
                    evento.id_tipo_indisponibilita = MDBUtilities.ToInt(dr["id_tipo_indisponibilita"]);
                    // Fixed rather than read, marking these events as vehicle unavailabilities.
                    evento.entita = "mezzo";
                    evento.desc_entita = MDBUtilities.ToString(dr["desc_veicolo"]);
                    // For example, "Truck 4" with plate "AB123CD" becomes "Truck 4 - AB123CD";
                    // with an empty plate the description stays as is.
                    if (MDBUtilities.ToString(dr["targa"]) != "")
                        evento.desc_entita += " - " + MDBUtilities.ToString(dr["targa"]);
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
    /// Class containing a BindingList of MDB_lp_indisponibilita_mezzi objects.
    /// </summary>
    [Serializable]
    public class LP_Indisp_Mezzi_AppointmentListBase : BindingList<MDB_lp_indisponibilita_mezzi>
    {
        /// <summary>
        /// Adds items one at a time through Add, so each addition raises the BindingList change
        /// notification when it is enabled.
        /// </summary>
        public void AddRange(LP_Indisp_Mezzi_AppointmentListBase events)
        {
            foreach (MDB_lp_indisponibilita_mezzi item in events)
            {
                Add(item);
            }
        }
        /// <summary>
        /// Linear search returning the index of the first item whose ID matches, or -1. eventId
        /// must be a boxed int, because the cast unboxes it and throws for other types such as
        /// long.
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
