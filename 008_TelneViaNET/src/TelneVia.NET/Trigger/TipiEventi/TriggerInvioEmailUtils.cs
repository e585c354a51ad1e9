/*
 * Sends the emails defined by a trigger rule's email template and logs each one. The three Send
 * overloads differ in where they take their data: a data row, a field-to-value dictionary, or a
 * body built by the caller with attachments. Each overload may wrap the body in the default
 * template, gets its recipients from GetDestinatari, and sends one email per distinct recipient.
 * When a send returns a non-zero id, it writes the log rows through
 * TriggerRegoleLogEmailUtils.CreateList.
 */
using TelneVia.DbProviderModels.Email;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Email;
using TelneVia.Trigger.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TelneVia.Trigger.TipiEventi
{
    internal static class TriggerInvioEmailUtils
    {
        /// <summary>
        /// Invio email
        /// </summary>
        /// <param name="p_app"></param>
        /// <param name="p_regola"></param>
        /// <param name="p_dataRow"></param>
        /// <param name="p_modData"></param>
        internal static void Send(EVTAFENApplication p_app, TriggerRegoleExtendedApiModel p_regola, EVTAFENDataRow p_dataRow,
            List<TriggerRegoleModifiedDataApIModel> p_modData)
        {
            // When the rule has no email template, nothing is sent or logged.
            if (p_regola.modello_email == null)
            {
                return;
            }

            // Placeholders are replaced before the body is wrapped in the default template, so
            // text that comes from the template is never scanned for $cl. fields.
            var l_oggetto = Parse(p_dataRow, p_regola.modello_email.oggetto);
            var l_testo = Parse(p_dataRow, p_regola.modello_email.testo);
            if (p_regola.modello_email.template_predefinito)
            {
                l_testo = p_app.GetEmailBodyWithTemplate(l_testo);
            }

            // This dictionary goes to GetDestinatari, which adds the recipient query under
            // "templateQuery" in the Query case and passes it on to the parametric query.
            var l_envData = new Dictionary<string, object>();
            var l_destinatari = GetDestinatari(p_app, p_regola.modello_email, p_dataRow, l_envData);
            // Every recipient gets a separate email with the same subject and body. Each
            // successful send logs its own rows, so a change to 2 fields sent to 3 recipients
            // gives 6 log rows.
            foreach (var l_destinatario in l_destinatari)
            {
                var l_id = MDBEMailUtils.Send(new EVTAFENEmailModel
                {
                    Body = l_testo,
                    From = p_regola.modello_email.mittente,
                    FromAlias = p_regola.modello_email.alias_mittente,
                    EVTAFENApp = p_app,
                    Subject = l_oggetto,
                    To = l_destinatario
                });
                // A zero id is treated as a send with nothing to log against.
                if (l_id != 0)
                {
                    TriggerRegoleLogEmailUtils.CreateList(p_app, p_regola, l_id, p_modData);
                }
            }
        }

        /// <summary>
        /// Invio email
        /// </summary>
        /// <param name="p_app"></param>
        /// <param name="p_regola"></param>
        /// <param name="p_val"></param>
        /// <param name="p_modData"></param>
        internal static void Send(EVTAFENApplication p_app, TriggerRegoleExtendedApiModel p_regola, 
            Dictionary<string, string> p_val, List<TriggerRegoleModifiedDataApIModel> p_modData)
        {
            if (p_regola.modello_email == null)
            {
                return;
            }

            // Placeholders that have no key in p_val stay in the text unchanged.
            var l_oggetto = Parse(p_val, p_regola.modello_email.oggetto);
            var l_testo = Parse(p_val, p_regola.modello_email.testo);
            if (p_regola.modello_email.template_predefinito)
            {
                l_testo = p_app.GetEmailBodyWithTemplate(l_testo);
            }

            // No data row is passed here, so a Query recipient type yields no addresses. Only
            // Utenti and Manuale templates reach anyone on this path.
            var l_destinatari = GetDestinatari(p_app, p_regola.modello_email, null, new Dictionary<string, object>());
            foreach (var l_destinatario in l_destinatari)
            {
                var l_id = MDBEMailUtils.Send(new EVTAFENEmailModel
                {
                    Body = l_testo,
                    From = p_regola.modello_email.mittente,
                    FromAlias = p_regola.modello_email.alias_mittente,
                    EVTAFENApp = p_app,
                    Subject = l_oggetto,
                    To = l_destinatario
                });
                if (l_id != 0)
                {
                    TriggerRegoleLogEmailUtils.CreateList(p_app, p_regola, l_id, p_modData);
                }
            }
        }

        /// <summary>
        /// Invio mail
        /// </summary>
        /// <param name="p_app"></param>
        /// <param name="p_regola"></param>
        /// <param name="p_testo"></param>
        /// <param name="p_attachments"></param>
        internal static void Send(EVTAFENApplication p_app, TriggerRegoleExtendedApiModel p_regola, string p_testo, List<string> p_attachments)
        {
            // Expects p_regola.modello_email to be set. The body and subject are used as given,
            // with no placeholder substitution.
            if (p_regola.modello_email.template_predefinito)
            {
                p_testo = p_app.GetEmailBodyWithTemplate(p_testo);
            }

            var l_destinatari = GetDestinatari(p_app, p_regola.modello_email, null, new Dictionary<string, object>());
            foreach (var l_destinatario in l_destinatari)
            {
                var l_id = MDBEMailUtils.Send(new EVTAFENEmailModel
                {
                    Body = p_testo,
                    From = p_regola.modello_email.mittente,
                    FromAlias = p_regola.modello_email.alias_mittente,
                    EVTAFENApp = p_app,
                    Subject = p_regola.modello_email.oggetto,
                    To = l_destinatario,
                    Attachments = p_attachments
                });
                if (l_id != 0)
                {
                    // The log is written with no field data, so CreateList writes a single row per
                    // sent email.
                    TriggerRegoleLogEmailUtils.CreateList(p_app, p_regola, l_id, null);
                }
            }
        }

        /// <summary>
        /// Runs only when the text contains "$cl.". It then replaces every "$cl.FieldName$" of the
        /// row's class with that column's lookup value, matching case exactly. For example, "Ordine
        /// $cl.numero$" with a lookup value of "42" becomes "Ordine 42". Placeholders for unknown
        /// fields are left as they are.
        /// </summary>
        private static string Parse(EVTAFENDataRow p_dataRow, string p_testo)
        {
            if (p_testo.Contains("$cl."))
            {
                foreach (var l_campo in p_dataRow.Class.GetColumns())
                {
                    p_testo = p_testo.Replace($"$cl.{l_campo.FieldName}$", p_dataRow.GetLookupValue(l_campo));
                }
            }
            return p_testo;
        }

        private static string Parse(Dictionary<string, string> p_val, string p_testo)
        {
            // The field name can hold letters, digits and underscores. For example, with {"stato":
            // "Chiuso"}, "$cl.stato$" becomes "Chiuso", while "$cl.altro$" stays as it is because
            // the key is missing.
            p_testo = Regex.Replace(p_testo, @"\$cl\.([a-zA-Z0-9_]+)\$", match =>
            {
                string l_fieldName = match.Groups[1].Value;
                if (!p_val.ContainsKey(l_fieldName))
                {
                    return match.Value;
                }
                return p_val[l_fieldName];
            });

            return p_testo;
        }

        /// <summary>
        /// Builds the recipient list for the template's recipient type. An unknown type returns an
        /// empty list. The result is deduplicated by exact string comparison.
        /// </summary>
        private static List<string> GetDestinatari(EVTAFENApplication p_app, TriggerRegoleModelliEmailApiModel p_modello, 
            EVTAFENDataRow p_dataRow, Dictionary<string, object> p_environmentData)
        {
            var l_destinatari = new List<string>();
            switch (p_modello.id_tipo_destinatario)
            {
                case _TipoDestinatarioModelloMail.Query:
                    // Dictionary.Add throws on a duplicate key, so each environment dictionary can
                    // only go through this case once. Every Send creates a fresh one for this
                    // reason.
                    p_environmentData.Add("templateQuery", p_modello.expr_destinatari);
                    if (p_dataRow != null)
                    {
                        var l_dtDestinatari = p_dataRow.GetParametricQueryValues(p_modello.expr_destinatari, p_environmentData);
                        // Only the first column of each result row is read, and empty addresses
                        // are skipped.
                        foreach (System.Data.DataRow l_row in l_dtDestinatari.Rows)
                        {
                            var l_indirizzo = l_row[0].ToStringNotNull();
                            if (l_indirizzo.HasValue())
                            {
                                l_destinatari.Add(l_indirizzo);
                            }
                        }
                    }
                    break;
                case _TipoDestinatarioModelloMail.Utenti:
                    var l_sb = new StringBuilder();
                    if (p_modello.id_utenti.Any())
                    {
                        // Selects the trimmed, non-null addresses of enabled users whose ids are
                        // in the template's list.
                        l_sb.AppendFormat(@"SELECT trim({0}) FROM {1} WHERE {2} IN ({3}) AND {0} IS NOT NULL AND {4} = {5}",
                            p_app.Vn(ListaCampi.EMail), p_app.Vn(Const._S_Users), p_app.Vn(ListaCampi.ID), string.Join(",", p_modello.id_utenti), p_app.Vn(ListaCampi.Enabled), p_app.Vv(true));
                        l_destinatari.AddRange(p_app.db.GetData<string>(l_sb.ToString()));
                    }
                    if (p_modello.id_gruppi.Any())
                    {
                        // The builder is cleared so the group query does not run after the user
                        // query text.
                        l_sb.Clear();
                        // Selects enabled members of the listed groups through the authority
                        // table. A user who is listed directly and is also a group member is added
                        // twice here, and the Distinct at the end removes the duplicate.
                        l_sb.AppendFormat(@"SELECT trim(u.{0}) 
										FROM {1} AS u
										JOIN {2} AS a ON u.{3} = a.{4}
										WHERE a.{5} IN ({6}) AND {0} IS NOT NULL AND u.{7} = {8}",
                            p_app.Vn(ListaCampi.EMail), p_app.Vn(Const._S_Users), p_app.Vn(Const._S_Authority), p_app.Vn(ListaCampi.ID),
                            p_app.Vn(ListaCampi.UserID), p_app.Vn(ListaCampi.GroupID), string.Join(",", p_modello.id_gruppi), p_app.Vn(ListaCampi.Enabled), p_app.Vv(true));
                        l_destinatari.AddRange(p_app.db.GetData<string>(l_sb.ToString()));
                    }
                    break;
                case _TipoDestinatarioModelloMail.Manuale:
                    if (p_modello.expr_destinatari.HasValue())
                    {
                        // Replaces the list with the ';'-separated entries exactly as written.
                        // Entries are neither trimmed nor filtered, so "a@x;b@x;" gives three
                        // entries, the last one empty.
                        l_destinatari = p_modello.expr_destinatari.Split(';').ToList();
                    }
                    break;
                default:
                    break;
            }

            return l_destinatari.Distinct().ToList();
        }
    }
}
