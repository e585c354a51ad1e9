/*
 * Imports a semicolon-separated text file into a database table and records the outcome as a
 * dts_import_log row. DTSImportAsync prepares the log and an error-file path beside the source
 * file, awaits ImportFileAsync, then writes any collected errors to that file, optionally mails
 * it, and saves the log. ImportFileAsync checks the header against the table's columns and primary
 * key and turns each data line into an INSERT string. It may put a truncate first in the list and
 * a geometry update last, and it runs the whole list in one bulk call only after every line has
 * been read. Problems travel back as strings in ImportFileResult.errors rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia
{
    public static class MDBDTSUtils
    {
        /// <summary>
        /// Returns the log after saving it. errori is filled from the import's error list only when
        /// that list is not empty. p_progressHandler is passed through unchanged to the bulk
        /// execution.
        /// </summary>
        public static async Task<TelneVia.DBClasses.dts.dts_import_log> DTSImportAsync(MDBApplication p_app, TelneVia.DBClasses.dts.dts_import p_import, Action<int, int, int> p_progressHandler = null)
        {
            TelneVia.DBClasses.dts.dts_import_log l_log = new DBClasses.dts.dts_import_log(p_app);
            l_log.data_ora = DateTime.Now;
            l_log.id_dts_import = p_import.id;
            l_log.durata = 0;

            // A missing file is noted here, but execution continues. ImportFileAsync then fails
            // when it opens the file, so its error list is not empty and errori is rebuilt from
            // that list below, replacing this message.
            if (!System.IO.File.Exists(p_import.filepath))
            {
                l_log.errori = "File non presente nel percorso " + p_import.filepath;
            }

            FileInfo l_file_info = new FileInfo(p_import.filepath);

            // The error-log folder sits next to the source file and is created on every run, even
            // when no errors follow.
            string l_dts_log_folder = Path.Combine(l_file_info.DirectoryName, "dts_import_error_logs");
            if (!Directory.Exists(l_dts_log_folder))
            {
                Directory.CreateDirectory(l_dts_log_folder);
            }
            // Example: orders.csv becomes "orders_", then the yyyyMMdd_HHmmss timestamp, then
            // ".log". Replace removes every occurrence of the extension text in the name, not only
            // the trailing one.
            string l_log_filename = l_file_info.Name.Replace(l_file_info.Extension, "") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
            string l_log_file_path = Path.Combine(l_dts_log_folder, l_log_filename);

            TelneVia.Import.ImportFileResult l_import_result = await ImportFileAsync(p_app, p_import, p_progressHandler);

            // Duration and record count are copied even after a failed import, where they keep
            // whatever ImportFileResult held when the import stopped.
            l_log.durata = l_import_result.elapsedSeconds;
            l_log.record_importati = l_import_result.recordsImported;
            if (l_import_result.errors.Count > 0)
            {
                // The file holds only the import errors. A mail failure is added to the list
                // afterwards, so it reaches errori in the database log but not the attached file.
                System.IO.File.WriteAllLines(l_log_file_path, l_import_result.errors);
                if (p_import.destinatari_email_errori.HasValue())
                {
                    try
                    {
                        // Missing mail settings are thrown so they land in the same catch as send
                        // failures and become one more error line.
                        if (!p_app.EMailHost.HasValue())
                        {
                            throw new Exception("Configurazione EMailHost non impostata.");
                        }
                        if (!p_app.EMailFrom.HasValue())
                        {
                            throw new Exception("Configurazione EMailFrom non impostata.");
                        }
                        string l_mail_body = p_app.GetEmailBodyWithTemplate("Si sono verificati degli errori nella procedura di importazione automatica della tabella " + p_import.tabella_destinazione + ". Vedere file di log allegato per dettagli");
                        TelneVia.Email.MDBEMailUtils.Send(new DbProviderModels.Email.MDBEmailModel
                        {
                            Attachments = new List<string>() { l_log_file_path },
                            Body = l_mail_body,
                            EVTAFENApp = p_app,
                            Subject = "Segnalazione errore importazione automatica " + p_import.tabella_destinazione,
                            To = p_import.destinatari_email_errori
                        });
                    }
                    catch (Exception ex)
                    {
                        l_import_result.errors.Add("Errore invio mail: " + ex.ToStringWithData());
                    }
                }
                // Errors are stored one per line in errori.
                l_log.errori = string.Join(Environment.NewLine, l_import_result.errors);
            }
            // The log is saved on every normal path through this method, with or without errors.
            await l_log.Save_ToDBAsync();

            return l_log;
        }

        /// <summary>
        /// Problems are reported as strings in errors, and the outer catch turns any exception in
        /// the body into one such string. Checks on the header, columns and keys return before any
        /// SQL is sent. Nothing reaches the database until all lines have been turned into
        /// statements.
        /// </summary>
        private static async Task<TelneVia.Import.ImportFileResult> ImportFileAsync(MDBApplication p_app, TelneVia.DBClasses.dts.dts_import p_import, Action<int, int, int> p_progressHandler = null)
        {
            TelneVia.Import.ImportFileResult l_ret = new TelneVia.Import.ImportFileResult();
            try
            {
                // A stored header line (riga_intestazione) takes precedence over the file's own
                // first line. Either way, the data loop below skips the file's first physical
                // line.
                string l_firstLine = p_import.riga_intestazione;
                if (!l_firstLine.HasValue())
                {
                    using (StreamReader reader = new StreamReader(p_import.filepath))
                    {
                        // An empty file yields null from ReadLineAsync, which is mapped to "" so
                        // the following check reports it.
                        l_firstLine = (await reader.ReadLineAsync()) ?? "";
                    }
                }
                if (!l_firstLine.HasValue())
                {
                    l_ret.errors.Add("Il file non contiene alcuna riga");
                    return l_ret;
                }

                MDBColumns l_tableColumns = await p_app.GetTable(p_import.tabella_destinazione).GetColumnsAsync();
                // Required columns are those that are not nullable, have no default and are not
                // identity columns. The file must supply each of them.
                IEnumerable<MDBColumn> l_tableColumnsNotNull = l_tableColumns.Where(p => !p.ColumnProperty.IsNullable && ! p.ColumnProperty.ColumnDefault.HasValue() && !p.ColumnProperty.IsIdentity);

                List<MDBColumn> l_csvColumns = new List<MDBColumn>();
                // Header fields are matched to table columns ignoring case. l_csvColumns keeps the
                // header order, so field h of each data line maps to l_csvColumns[h]. An unknown
                // header name is reported and leaves no placeholder, and that error makes the
                // method return at the check below before any line is read.
                string[] l_headerSplit = l_firstLine.Split(";");

                for (int i = 0; i < l_headerSplit.Length; i++)
                {
                    string l_col = l_headerSplit[i];
                    var l_column = l_tableColumns.FirstOrDefault(p => string.Equals(l_col, p.FieldName, StringComparison.OrdinalIgnoreCase));
                    if (l_column == null)
                    {
                        l_ret.errors.Add("Colonna " + l_col + " non presente sulla tabella " + p_import.tabella_destinazione);
                    }
                    else
                    {
                        l_csvColumns.Add(l_column);
                    }
                }

                foreach (var l_col in l_tableColumnsNotNull)
                {
                    // This compares the FieldName of already matched table columns, so the case of
                    // the header text does not matter here.
                    if (!l_csvColumns.Any(p => p.FieldName == l_col.FieldName))
                    {
                        l_ret.errors.Add("Colonna obbligatoria " + l_col.FieldName + " non presente sul tracciato");
                    }
                }
                

                // Only the first primary-key column is used afterwards, to pick each line's key
                // value for the duplicate check of import type 3.
                List<string> l_keys = await p_app.db.GetDBPrimaryKeyColumnsAsync(p_import.tabella_destinazione);
                if (l_keys.Count == 0)
                {
                    l_ret.errors.Add("Nessun campo chiave presente sulla tabella " + p_import.tabella_destinazione);
                    return l_ret;
                }
                // l_keyCol is also compared against every field of every line to capture
                // l_keyValue.
                MDBColumn l_keyCol = l_tableColumns[l_keys[0]];
                

                Stopwatch l_stopWatch = Stopwatch.StartNew();

                List<string> l_sqlToExecute = new List<string>();
                
                // Type 1 puts a truncate of the target table first in the list, so it runs before
                // the inserts in the same bulk call.
                if (p_import.id_tipologia_import == 1)
                {
                    l_sqlToExecute.Add("truncate table " + p_app.Vn(p_import.tabella_destinazione));
                }
                List<string> l_keysInDB = new List<string>();
                // Type 3 requires a single-column key and loads all existing key values. Lines
                // whose key is already in the table, or appeared earlier in the file, are skipped.
                if (p_import.id_tipologia_import == 3)
                {
                    if (l_keys.Count > 1)
                    {
                        l_ret.errors.Add("Sulla tabella " + p_import.tabella_destinazione + " è presente più di un campo chiave, operazione di Append non disponibile.");
                    }
                    
                    l_keysInDB = (await p_app.db.GetDataAsync<string>("select " + p_app.Vn(l_keyCol.FieldName) + " from " + p_app.Vn(p_import.tabella_destinazione))).ToList();
                }
                // Header, required-column and key problems all stop here, before any data line is
                // read or anything runs on the database.
                if (l_ret.errors.Count > 0)
                {
                    return l_ret;
                }

                

                // The application's SRID supplies the latitude and longitude bounds that
                // coordinate values are checked against.
                PROJ4_Defs.Srid l_appSrid = PROJ4_Defs.getPrjBySRID(p_app.SRID);

                string l_tableNameVn = p_app.Vn(p_import.tabella_destinazione);

                int l_totalCount = 0;
                using (StreamReader l_reader = new StreamReader(p_import.filepath))
                {
                    string l_line = string.Empty;
                    int l_lineCount = 0;
                    while ((l_line = await l_reader.ReadLineAsync()) != null)
                    {
                        try
                        {
                            l_lineCount++;
                            if (l_lineCount == 1)
                            {
                                continue;
                            }
                            string[] l_dataSplit = l_line.Split(";");

                            // With interrompi_al_primo_errore off, a line with the wrong field
                            // count is still processed. With fewer fields, only the leading
                            // columns are filled. With more, ElementAt throws past the last column
                            // and the outer catch for the line records it.
                            if (l_dataSplit.Length != l_csvColumns.Count)
                            {
                                l_ret.errors.Add(string.Format("Riga {0} con numero elementi non corretto", l_lineCount));
                                if (p_import.interrompi_al_primo_errore)
                                {
                                    // Jumps straight to the EXIT check, which returns because
                                    // errors is not empty, so no SQL is run.
                                    goto EXIT;
                                }
                            }

                            System.Text.StringBuilder l_sInsert = new System.Text.StringBuilder();
                            l_sInsert.AppendFormat("insert into {0} (", l_tableNameVn);
                            double? latitudine = null;
                            double? longitudine = null;
                            string l_keyValue = null;
                            bool l_scartaRiga = false;
                            System.Text.StringBuilder l_sValues = new System.Text.StringBuilder("VALUES(");
                            for (int h = 0; h < l_dataSplit.Length; h++)
                            {
                                var l_col = l_csvColumns.ElementAt(h);
                                string l_val = l_dataSplit[h];

                                try
                                {
                                    // A value equal to valori_null, ignoring case, is treated as
                                    // missing.
                                    if (p_import.valori_null.HasValue() && string.Equals(l_val, p_import.valori_null, System.StringComparison.OrdinalIgnoreCase))
                                    {
                                        l_val = null;
                                    }

                                    if (l_keyCol.FieldName == l_col.FieldName)
                                    {
                                        l_keyValue = l_val;
                                    }

                                    if (l_val.HasValue())
                                    {
                                        // The first column written follows the opening "(" and
                                        // gets no comma. The same separator is reused for the
                                        // values builder, which starts with "VALUES(".
                                        string l_sep = l_sInsert[l_sInsert.Length - 1] == '(' ? "" : ",";
                                        l_sInsert.AppendFormat("{0}{1}", l_sep, p_app.Vn(l_col.FieldName));
                                        l_sValues.AppendFormat("{0}{1}", l_sep, p_app.Vv(l_val, l_csvColumns.ElementAt(h)));
                                        // Length is checked only for Char columns, against
                                        // ColumnProperty.Size. The column and value have already
                                        // been appended, but l_scartaRiga keeps the INSERT from
                                        // being queued.
                                        if (l_col.DataType == EColumnDataType.Char && l_val.Length > l_col.ColumnProperty.Size)
                                        {
                                            l_ret.errors.Add(string.Format("Riga {0} valore troppo lungo per la colonna {1} (valore '{2}' lunghezza {3} dimensione massima {4})", l_lineCount, l_col.FieldName, l_val, l_val.Length, l_col.ColumnProperty.Size));
                                            if (p_import.interrompi_al_primo_errore)
                                            {
                                                // break leaves only the column loop, and the row
                                                // loop keeps reading. The EXIT check then returns
                                                // before anything runs.
                                                break;
                                            }
                                            l_scartaRiga = true;
                                        }

                                        if (string.Equals(l_col.FieldName, p_import.colonna_lat, System.StringComparison.OrdinalIgnoreCase))//colonna_lat
                                        {
                                            latitudine = MDBUtilities.ToDouble(l_val);
                                            // A latitude of exactly 0 skips the range check, so 0
                                            // is accepted whatever the bounds of the reference
                                            // system are.
                                            if (latitudine.Value != 0)
                                            {
                                                if (latitudine.Value > l_appSrid.lat_max || latitudine.Value < l_appSrid.lat_min)
                                                {
                                                    l_ret.errors.Add(string.Format("Riga {0} valore non valido di latitudine {1} per il sistema di riferimento {2}", l_lineCount, latitudine.Value, l_appSrid.desc));
                                                    if (p_import.interrompi_al_primo_errore)
                                                    {
                                                        break;
                                                    }
                                                    l_scartaRiga = true;
                                                }
                                            }
                                        }
                                        if (string.Equals(l_col.FieldName, p_import.colonna_lng, System.StringComparison.OrdinalIgnoreCase))//colonna_lng
                                        {
                                            longitudine = MDBUtilities.ToDouble(l_val);
                                            // As with latitude, 0 is exempt from the longitude
                                            // range check.
                                            if (longitudine.Value != 0 && (longitudine.Value > l_appSrid.long_max || longitudine.Value < l_appSrid.long_min))
                                            {
                                                l_ret.errors.Add(string.Format("Riga {0} valore non valido di longitudine {1} per il sistema di riferimento {2}", l_lineCount, longitudine.Value, l_appSrid.desc));
                                                if (p_import.interrompi_al_primo_errore)
                                                {
                                                    break;
                                                }
                                                l_scartaRiga = true;
                                                continue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A missing value is an error only for required columns.
                                        // Otherwise the column is simply left out of the INSERT.
                                        if (l_tableColumnsNotNull.Any(p => p.FieldName == l_col.FieldName))
                                        {
                                            l_ret.errors.Add(string.Format("Riga {0} colonna {1} not null non valorizzata", l_lineCount, l_col.FieldName));
                                            if (p_import.interrompi_al_primo_errore)
                                            {
                                                break;
                                            }
                                            l_scartaRiga = true;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception on one field is recorded, and the remaining
                                    // fields of the line are still processed. It does not mark the
                                    // line as discarded.
                                    l_ret.errors.Add(string.Format("Riga {0} errore generico su colonna {1} (valore {2}): {3}", l_lineCount, l_col.FieldName, l_val, ex.ToStringWithData()));
                                }
                            }

                            // The key is registered even when the line is discarded, so a later
                            // line with the same key is skipped too. Skipped lines are not counted
                            // below.
                            if (p_import.id_tipologia_import == 3)
                            {
                                if (l_keysInDB.Any(p => MDBUtilities.ToString(p) == l_keyValue))
                                {
                                    continue;
                                }
                                else
                                {
                                    l_keysInDB.Add(l_keyValue);
                                }
                            }

                            if (!l_scartaRiga)
                            {
                                l_sInsert.Append(")");
                                l_sValues.Append(")");

                                string l_sql = l_sInsert.ToString() + l_sValues.ToString();
                                l_sqlToExecute.Add(l_sql);
                            }
                            // Counts every line that reaches this point, discarded ones included.
                            // Lines skipped as duplicates, or failing with an exception, are not
                            // counted.
                            l_totalCount++;
                        }
                        catch (Exception ex)
                        {
                            l_ret.errors.Add(string.Format("Riga {0} errore generico su riga: {1}",l_lineCount,ex.ToStringWithData()));
                            continue;
                        }
                    }
                }
            // With interrompi_al_primo_errore on, any error cancels the whole import. With it off,
            // the valid lines are still written and the errors are only reported.
            EXIT:
                if (p_import.interrompi_al_primo_errore && l_ret.errors.Count > 0)
                {
                    return l_ret;
                }

                // Runs only on SQL Server, and only when geometry, latitude and longitude column
                // names are all configured. One UPDATE fills the geometry of every row whose
                // geometry is still null, from a POINT text built from longitude and latitude in
                // 4326 and passed through dbo.IXRARIX_STTransform with the application SRID. Being
                // queued last, it runs after all inserts.
                if (p_import.colonna_geometry.HasValue() && p_import.colonna_lat.HasValue() && p_import.colonna_lng.HasValue() && p_app.db.DbProvider == EDbProvider.MSSqlServer)
                {
                    System.Text.StringBuilder l_sUpdateGeometry = new System.Text.StringBuilder();
                    l_sUpdateGeometry.AppendFormatNewLine("update {0} set ", l_tableNameVn);
                    l_sUpdateGeometry.AppendFormatNewLine("{0} = geometry::STGeomFromText(conv.newWkt,{1}) ", p_app.Vn(p_import.colonna_geometry), p_app.SRID);
                    l_sUpdateGeometry.AppendFormatNewLine("FROM {0} ", l_tableNameVn);
                    l_sUpdateGeometry.AppendFormatNewLine("  CROSS APPLY dbo.IXRARIX_STTransform(concat('POINT (',str({0}, 10,10),' ',str({1}, 10,10),')') ,'4326','{2}') as conv", p_app.Vn(p_import.colonna_lng), p_app.Vn(p_import.colonna_lat), p_app.SRID);
                    l_sUpdateGeometry.AppendFormatNewLine("where {0} is not null", p_app.Vn(p_import.colonna_lng));
                    l_sUpdateGeometry.AppendFormatNewLine("and {0} is not null", p_app.Vn(p_import.colonna_lat));
                    l_sUpdateGeometry.AppendFormatNewLine("and {0} is null", p_app.Vn(p_import.colonna_geometry));
                    l_sqlToExecute.Add(l_sUpdateGeometry.ToString());
                }

                // The timeout is set on p_app.db itself rather than on a single command.
                p_app.db.CommandTimeout = 600;

                // All statements, including a leading truncate and a trailing geometry update, go
                // in one call in list order.
                await p_app.db.ExecuteBulkCommandAsync(l_sqlToExecute, 2000, p_progressHandler, false);

                l_stopWatch.Stop();

                // Seconds are truncated, so 2.9 s is stored as 2. Timing starts after the header
                // and required-column checks.
                l_ret.elapsedSeconds = (int)l_stopWatch.Elapsed.TotalSeconds;
                l_ret.recordsImported = l_totalCount;


            }
            catch (Exception ex)
            {
                // Any unexpected exception, a missing file included, ends the import with one
                // generic error. elapsedSeconds and recordsImported are then left as they were.
                l_ret.errors.Add("Errore generico --> " + ex.ToStringWithData());
            }

            return l_ret;
        }
    }
}
