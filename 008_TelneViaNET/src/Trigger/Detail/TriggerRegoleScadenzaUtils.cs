/*
 * Manages expiry trigger rules and sends the scheduled summary email for one of them. GetListAsync
 * calls the get_trigger_regole_scadenza database routine and returns its expired and upcoming
 * counts and filters. InvioMailProgrammataAsync uses these to select the matching rows from the
 * rule's table and renders each group as an HTML table through GetHTMLTableTemplate. Groups of
 * more than 50 rows are also exported to xlsx attachments before the email is sent. CreateAsync
 * and UpdateAsync persist trigger_regole_scadenza records, and DeleteByRegolaAsync removes a
 * rule's schedule and event rows before its expiry detail.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.DBClasses.trigger;
using TelneVia.Trigger.Email;
using TelneVia.Trigger.TipiEventi;
using System.Text;

namespace TelneVia.Trigger.Detail
{
    public class TriggerRegoleScadenzaUtils : BaseTriggerRegoleDetailUtils<trigger_regole_scadenza, TriggerRegoleScadenzaApiModel>
    {
        /// <summary>
        /// PostgreSQL selects from the routine as a function; other providers EXEC it. idRegola is
        /// appended as a second argument only when given. For example, 3 and 12 give "SELECT * FROM
        /// get_trigger_regole_scadenza(3,12)" or "EXEC get_trigger_regole_scadenza 3,12". Results
        /// are sorted by ordine.
        /// </summary>
        public static async Task<List<TriggerRegoleScadenzaExtendedApiModel>> GetListAsync(MDBApplication app, int idTipoEvento, int? idRegola = null)
        {
            StringBuilder sql = new StringBuilder();
            if (app.DbProvider.DbProvider == EDbProvider.PostgreSql)
            {
                sql.AppendFormat("SELECT * FROM get_trigger_regole_scadenza({0}{1})", idTipoEvento, idRegola.HasValue ? $",{idRegola}" : "");
            }
            else
            {
                sql.AppendFormat("EXEC get_trigger_regole_scadenza {0}{1}", idTipoEvento, idRegola.HasValue ? $",{idRegola}" : "");
            }

            return (await app.db.GetDataAsync<TriggerRegoleScadenzaExtendedApiModel>(sql.ToString())).OrderBy(x => x.ordine).ToList();
        }

        /// <summary>
        /// The fragment starts with AND so it can be appended to an existing WHERE clause. It
        /// limits the offered fields to those whose TipoCampo is DATE.
        /// </summary>
        public override string GetFiltroListaCampi(MDBApplication app)
        {
            return $" AND {app.Vn("TipoCampo")} = {app.Vv("DATE")}";
        }

        public override Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            TriggerRegoleScadenzaApiModel t = (TriggerRegoleScadenzaApiModel)GetModelClass(model);

            trigger_regole_scadenza regola = new trigger_regole_scadenza(app)
            {
                filtro = t.filtro,
                giorni_anticipo = t.giorni_anticipo,
                id_regola = idRegola,
                id_tipo_regola_scadenza = t.id_tipo_regola_scadenza,
                intervallo = t.intervallo,
                nome_campo = t.nome_campo,
                note = t.note,
                ordine = t.ordine,
            };

            return regola.Save_ToDBAsync();
        }

        /// <summary>
        /// The existing record is loaded by the model's id; id_regola then comes from the idRegola
        /// argument rather than from the model.
        /// </summary>
        public override async Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            TriggerRegoleScadenzaApiModel t = (TriggerRegoleScadenzaApiModel)GetModelClass(model);

            trigger_regole_scadenza regola = new trigger_regole_scadenza(app);
            await regola.Load_FromDBAsync(t.id);

            regola.filtro = t.filtro;
            regola.giorni_anticipo = t.giorni_anticipo;
            regola.id_regola = idRegola;
            regola.id_tipo_regola_scadenza = t.id_tipo_regola_scadenza;
            regola.intervallo = t.intervallo;
            regola.nome_campo = t.nome_campo;
            regola.note = t.note;
            regola.ordine = t.ordine;

            await regola.Save_ToDBAsync();
        }

        /// <summary>
        /// This method builds its own application object from the connection string and logs on as
        /// administrator. It returns without sending in four cases: no email template, no routine
        /// row, zero expired and zero upcoming items, or an inactive rule.
        /// </summary>
        public static async Task InvioMailProgrammataAsync(string p_connStr, int p_idRegola)
        {
            MDBApplication l_app = new MDBApplication(p_connStr);
            await l_app.LogonAsync("administrator");

            var l_modelli = await TriggerRegoleModelliEmailUtils.GetAsync(l_app, p_idRegola);

            //se non ho configurato almeno un modello non invio l'email
            if (l_modelli.Count() == 0)
                return;

            var l_datiRegola = await GetListAsync(l_app, (int)TipiEventiKey.EmailProgrammata, p_idRegola);

            if (l_datiRegola.Count == 0)
            {
                return;
            }

            // Only the first routine row is used; the query was already restricted to p_idRegola.
            TriggerRegoleScadenzaExtendedApiModel l_datoRegola = l_datiRegola.First();

            if (l_datoRegola.scaduti == 0 && l_datoRegola.in_scadenza == 0)
                return;

            TriggerRegoleExtendedApiModel l_regola = await l_app.db.GetDataSingleAsync<TriggerRegoleExtendedApiModel>($"select * from trigger_regole where id = {p_idRegola}");

            if (!l_regola.attiva)
                return;

            // Only the first configured template is used, and it is marked as the predefined
            // template.
            l_regola.modello_email = l_modelli.First();

            l_regola.modello_email.template_predefinito = true;

            StringBuilder l_sb = new StringBuilder($"Di seguito il riepilogo delle occorrenze scadute e in scadenza relative alla regola '{l_regola.nome}'<br/><br/>");

            // If the table has a class, its description columns are shown, falling back to its key
            // columns. Lookup columns are read from their "_lookup" counterparts in the
            // lookup-decoded query. Without a class, the table's primary key columns are shown,
            // each labelled with its own name.
            MDBClass? l_class = await l_app.GetClassAsync(l_regola.nome_tabella!);

            MDBColumns l_columns = new();

            string l_baseSql;

            if (l_class != null)
            {
                l_columns = l_class.DescriptionColumns;

                if (l_columns.Count == 0)
                {
                    l_columns = await l_class.GetKeyColumnsAsync();
                }

                List<string> l_colonne = new List<string>();

                foreach (MDBColumn l_col in l_columns)
                {
                    if (l_col.Lookup != null)
                    {
                        l_colonne.Add(l_col.FieldName + "_lookup");
                    }
                    else
                    {
                        l_colonne.Add(l_col.FieldName);
                    }
                }

                string l_colonneSel = string.Join(",", l_colonne.Select(p => l_app.Vn(p)));

                l_baseSql = $"select {l_colonneSel} from ({l_class.DataProvider.GetLookupDecodedQuery()})q";
            }
            else
            {
                string[] l_pkColumns = (await l_app.db.GetDBPrimaryKeyColumnsAsync(l_regola.nome_tabella!)).ToArray();

                foreach (string l_col in l_pkColumns)
                {
                    l_columns.Add(new MDBColumn() { FieldName = l_col, Description = l_col });
                }

                string l_colonneSel = string.Join(",", l_columns.Select(p => l_app.Vn(p.FieldName)));

                l_baseSql = $"select {l_colonneSel} from {l_app.Vn(l_regola.nome_tabella!)}";
            }

            List<string> l_attachments = new List<string>();

            // Export files are written under the configured mdbApiLocalPath, in its Export folder.
            string l_pathExport = l_app.GetConfigValue("mdbApiLocalPath") + "\\Export\\";

            string l_query;

            if (l_datoRegola.scaduti > 0)
            {
                // The stored filter has its double quotes turned into single quotes before it is
                // appended as the WHERE condition.
                l_query = l_baseSql + " where " + l_datoRegola.filtro_scaduti.Replace("\"", "'");

                var l_dataScaduti = await l_app.db.GetDataAsync<object>(l_query);

                l_sb.Append(GetHTMLTableTemplate("Scaduti", l_dataScaduti, l_columns));

                // Export uses the routine's count, while GetHTMLTableTemplate checks the rows
                // actually fetched. For example, with scaduti at 120 the email shows 50 rows
                // titled "Scaduti (oltre 50 - vedere allegato)" and attaches "<rule name> -
                // Scaduti.xlsx" with the full query result.
                if (l_datoRegola.scaduti > 50)
                {
                    string l_fileNameScaduti = l_pathExport + MDBUtilities.RemoveSpecialCharsFileName(l_regola.nome, "") + " - Scaduti.xlsx";

                    l_attachments.Add(l_fileNameScaduti);

                    MDBExportUtils.QueryToFile(
                        new QueryToFile_Par()
                        {
                            mdbApplication = l_app,
                            mdbClass = l_class,
                            query = l_query,
                            filePath = l_fileNameScaduti,
                            format = "xlsx"
                        });
                }
            }

            if (l_datoRegola.in_scadenza > 0)
            {
                // The spacing is added only when both sections appear, so a single section has no
                // leading gap.
                if (l_datoRegola.scaduti > 0)
                {
                    l_sb.Append("<br/><br/>");
                }

                l_query = l_baseSql + " where " + l_datoRegola.filtro_in_scadenza.Replace("\"", "'");

                var l_dataInScadenza = await l_app.db.GetDataAsync<object>(l_query);

                l_sb.Append(GetHTMLTableTemplate("In Scadenza", l_dataInScadenza, l_columns));

                if (l_datoRegola.in_scadenza > 50)
                {
                    string l_fileNameInScadenza = l_pathExport + MDBUtilities.RemoveSpecialCharsFileName(l_regola.nome, "") + " - In Scadenza.xlsx";

                    l_attachments.Add(l_fileNameInScadenza);

                    MDBExportUtils.QueryToFile(
                           new QueryToFile_Par()
                           {
                               mdbApplication = l_app,
                               mdbClass = l_class,
                               query = l_query,
                               filePath = l_fileNameInScadenza,
                               format = "xlsx"
                           });
                }
            }

            // The body is the accumulated HTML; the attachments list holds only the exported
            // files, so it may be empty.
            TriggerInvioEmailUtils.Send(l_app, l_regola, l_sb.ToString(), l_attachments);
        }

        /// <summary>
        /// The table has a title row spanning every column, then a header row that uses each
        /// column's Description or, if that is empty, its beautified field name. Then come at most
        /// 50 data rows. Each row is read as a dictionary by field name, and lookup columns show
        /// their "_lookup" value instead of the raw one.
        /// </summary>
        private static string GetHTMLTableTemplate(string p_titolo, IEnumerable<dynamic> p_dati, MDBColumns p_columns)
        {
            StringBuilder l_sb = new StringBuilder("<div style=\"text-align: center;\"><table width=\"50%\" border=\"1\" style=\"border-style: solid; border-color: #C0C0C0; border-width: 0px; border-collapse: collapse; margin: 0 auto; font-size: 10px\">");

            if (p_dati.Count() > 50)
            {
                p_titolo += " (oltre 50 - vedere allegato)";
            }

            l_sb.AppendFormatNewLine("<tr><th colspan=\"{0}\" style=\"background-color: #CCCCCC; font-size: 12px\">{1}</th></tr>", p_columns.Count, p_titolo);

            l_sb.AppendLine("<tr>");

            foreach (MDBColumn l_col in p_columns)
            {
                l_sb.AppendFormatNewLine(
                    "<th style=\"background-color: #e5e5e5;\" nowrap>{0}</th>",
                     l_col.Description.HasValue() ? l_col.Description : l_col.FieldName.Beautify());
            }

            l_sb.AppendLine("</tr>");

            foreach (dynamic l_riga in p_dati.Take(50))
            {
                IDictionary<string, object> l_riga1 = l_riga;
                l_sb.AppendLine("<tr>");

                foreach (MDBColumn l_col in p_columns)
                {
                    string l_valore = MDBUtilities.ToString(l_riga1.GetValueByName(l_col.FieldName));

                    if (l_col.Lookup != null)
                    {
                        l_valore = MDBUtilities.ToString(l_riga1.GetValueByName(l_col.FieldName + "_lookup"));
                    }

                    l_sb.AppendFormatNewLine("<td nowrap>{0}</td>", l_valore);
                }

                l_sb.AppendLine("</tr>");
            }

            l_sb.AppendLine("</table></div>");

            return l_sb.ToString();

        }

        /// <summary>
        /// If the rule has a schedule, its event's cancellation and day rows are deleted before the
        /// event itself, along with the schedule row. Only then is the rule's expiry detail loaded
        /// and deleted.
        /// </summary>
        public override async Task DeleteByRegolaAsync(MDBApplication p_app, int p_idRegola)
        {
            trigger_regole_programmazioni l_programmazione = new(p_app);

            await l_programmazione.Load_FromDBFilterAsync($"id_regola = {p_idRegola}");

            if (l_programmazione.ExistInDB)
            {
                await p_app.DbProvider.ExecuteCommandAsync($"DELETE FROM trigger_regole_programmazioni WHERE id_evento = {l_programmazione.id_evento}");
                await p_app.DbProvider.ExecuteCommandAsync($"DELETE FROM events_cancellations WHERE event_id = {l_programmazione.id_evento}");
                await p_app.DbProvider.ExecuteCommandAsync($"DELETE FROM events_days WHERE event_id = {l_programmazione.id_evento}");
                await p_app.DbProvider.ExecuteCommandAsync($"DELETE FROM events WHERE id = {l_programmazione.id_evento}");
            }

            trigger_regole_scadenza l_scadenza = new(p_app);

            await l_scadenza.Load_FromDBFilterAsync($"id_regola = {p_idRegola}");
            await l_scadenza.Delete_FromDBAsync();
        }
    }
}
