/*
 * Exports the result of a SQL query to an Excel worksheet, writing the rows as they are read
 * instead of building the whole sheet in memory. QueryToExcelAsync creates the workbook and adds
 * header, number, decimal and date styles to its stylesheet. It then copies the last worksheet
 * into a new part through an OpenXmlReader/OpenXmlWriter pair, and puts a header row and one row
 * per data-reader record in place of its SheetData. WriteRow turns each record into typed cells
 * and reports progress, and returns its progress counters so the caller can pass them into the
 * next call. The create* helpers append stylesheet entries and return their indexes, and the cell
 * helpers build cells with A1-style references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TelneVia.DbProviderModels;
using TelneVia.Export;
using TelneVia;



namespace TelneVia
{
    public static class MDBExportExcelUtils
    {
        /// <summary>
        /// Runs p_par.query and writes every record below a header row, returning the number of
        /// data rows written; p_sync chooses the blocking or the awaited database calls, and both
        /// paths write the same output.
        /// </summary>
        internal static async Task<int> QueryToExcelAsync(QueryToFile_Par p_par, bool p_sync)
        {
            int l_totalCount = 0;
            // The progress handler is called only when the integer percentage is a multiple of
            // this step, so with 10 it fires at 10, 20, … 100.
            int l_percentuale_avanzamento = 10; // percentuale di avanzamento rispetto alla quale chiamare il delegato. 

            int l_count_avanzamento = 0;
            int l_count = 0;
            // Rows read since the last progress call; it is handed to the handler and then reset
            // to zero.
            int l_chunkCount = 0;
            int l_perc = 0;
            int l_lastPerc = 0;
            // Reader ordinal of the geometry column, used later to take the WKT for the Lat/Long
            // cells; -1 means none was found.
            int l_geometryColumnIndex = -1;

            if (p_par.progressHandler != null)
            {
                // gestione contatore per il delegato, che è fatto con una percentuale di avanzamento
                if (p_par.totalCount.HasValue)
                {
                    // A caller-supplied total skips the extra count query.
                    l_totalCount = p_par.totalCount.Value;
                }
                else
                {
                    // The count wraps the query as a derived table; the sort clause is removed as
                    // a literal text match because ordering does not change the count, and it only
                    // disappears when the text equals "order by " plus sortExpression exactly.
                    string l_count_query = $"select count(1) from ({p_par.query})q";
                    l_count_query = l_count_query.Replace("order by " + p_par.sortExpression, "");
                    if (p_sync)
                    {
                        l_totalCount = MDBUtilities.ToInt(p_par.mdbApplication.db.ExecuteScalar(l_count_query));
                    }
                    else
                    {

                        l_totalCount = MDBUtilities.ToInt(await p_par.mdbApplication.db.ExecuteScalarAsync(l_count_query));
                    }

                }

                // Above 100000 rows a finer 5% step is used, so for 200000 rows the handler fires
                // every 10000 rows instead of every 20000.
                if (l_totalCount > 100000)
                {
                    // nel caso di un numero di record alto, il messaggio di progresso viene mostrato in avanzamento con step del 5%
                    l_percentuale_avanzamento = 5;
                }
            }

            // The table's own SRID takes priority, and the application SRID is the fallback; it is
            // the source system for converting geometry to lat/lon.
            string l_srid = string.IsNullOrEmpty(p_par.tableSrid) ? p_par.mdbApplication.SRID : p_par.tableSrid;

            // The workbook that CreatePackage writes at filePath is reopened below for editing, so
            // the path must be writable and is overwritten by the export.
            var d = new ExcelDocument();
            d.CreatePackage(p_par.filePath);

            Stylesheet styleSheet;
            UInt32Value headerFontId, headerFillId;
            // Open the new workbook and the first sheet inside it for editing. 
            WorksheetPart newPart;
            // Open the existing workbook and get the first worksheet from it.
            using (SpreadsheetDocument spreadsheet = SpreadsheetDocument.Open(p_par.filePath, true))
            {
                // Only the last worksheet part is processed; it is the sheet that gets replaced
                // with the query data.
                var workbookPart = spreadsheet.WorkbookPart;
                var worksheetPart = workbookPart.WorksheetParts.Last();
                // All styles created below are appended to this stylesheet, and their returned
                // indexes are what the cells reference in StyleIndex.
                styleSheet = workbookPart.WorkbookStylesPart.Stylesheet;



                // Create header cell style
                headerFontId = createFont(styleSheet, "Arial", 12, true,
                  iColore: System.Drawing.Color.White);
                // Header cells combine the bold white Arial font with this solid fill in one cell
                // format.
                headerFillId =
                  createFill(styleSheet, System.Drawing.Color.SlateGray);
                UInt32Value headerStyleIndex = createCellFormat(styleSheet, headerFontId, headerFillId, null);


                // The date and time formats are written back into p_par, so WriteRow reads the
                // defaults from the same object.
                if (!p_par.DateFormat.HasValue()) p_par.DateFormat = "dd/MM/yyyy";
                if (!p_par.TimeFormat.HasValue()) p_par.TimeFormat = "HH:mm:ss";

                //number cell style: StandardNumber
                UInt32Value l_numberStyleId = createCellFormat(styleSheet, null, null, numberFormatId: 3);

                //double cell style: TwoDecimals
                UInt32Value l_doubleStyleId = createCellFormat(styleSheet, null, null, numberFormatId: 4);

                // date cell style
                UInt32Value l_dateStyleId = createCellFormat(styleSheet, null, null, numberFormatId: 14);


                // Get the original sheet id
                string origninalSheetId = workbookPart.GetIdOfPart(worksheetPart);

                // Create a new worksheet part based on the original worksheet 
                // part, and then delete the original worksheet part.
                newPart = workbookPart.AddNewPart<WorksheetPart>();
                // The new part's relationship id is later assigned to the Sheet entry so the
                // workbook points at the generated sheet.
                string replacementPartId = workbookPart.GetIdOfPart(newPart);

                // read the original document

                OpenXmlReader reader = OpenXmlReader.Create(worksheetPart);
                // Copying element by element with the reader and writer keeps memory flat for
                // large exports, since neither side loads the full sheet DOM.
                OpenXmlWriter l_writer = OpenXmlWriter.Create(newPart);
                // loop thru each data row in the source sheet
                while (reader.Read())
                {
                    // The SheetData start element is where generated rows are put; the original
                    // rows are not parsed as a tree.
                    if (reader.ElementType == typeof(SheetData))
                    {
                        // Reaching the closing SheetData tag ends the copy loop.
                        if (reader.IsEndElement)
                            break;

                        // Write the header cells

                        // Start sheet
                        l_writer.WriteStartElement(new SheetData());
                        // create header row
                        Row l_row = new Row();
                        // The header always occupies row 1, so data rows start at row 2.
                        l_row.RowIndex = 1;

                        // The same Row object is written again for each data row with a new
                        // RowIndex; WriteStartElement only emits its start tag and attributes, so
                        // reusing it carries no cells from earlier rows.
                        l_writer.WriteStartElement(l_row);


                        //Apertura connessione
                        if (!p_par.mdbApplication.db.TransactionActive)
                        {
                            // The connection is opened here only when no transaction is active;
                            // inside a transaction the existing connection is used as it is.
                            if (p_sync)
                            {
                                p_par.mdbApplication.db.OpenConnection();
                            }
                            else
                            {

                                await p_par.mdbApplication.db.OpenConnectionAsync();
                            }
                        }



                        try
                        {
                            //carico la lista dei campi della classe
                            if (p_par.mdbClass != null)
                            {
                                // Loading the class columns first lets SkipColumn, the labels and
                                // the per-cell MDBColumn lookups below use the column metadata.
                                if (p_sync)
                                {
                                    p_par.mdbClass.GetColumns();
                                }
                                else
                                {

                                    await p_par.mdbClass.GetColumnsAsync();
                                }
                            }


                            List<String> l_columns_name = new List<String>();
                            System.Data.Common.DbDataReader l_dr;
                            if (p_sync)
                            {
                                l_dr = p_par.mdbApplication.db.ExecuteSelect(p_par.query);
                            }
                            else
                            {

                                l_dr = await p_par.mdbApplication.db.ExecuteSelectAsync(p_par.query);
                            }
                            // All result column names are kept so lookup handling can check
                            // whether a base column and its "_lookup" partner are both present.
                            l_columns_name = Enumerable.Range(0, l_dr.FieldCount).Select(l_dr.GetName).ToList();
                            int h = 0;
                            // The header loop must apply the same SkipColumn and GestioneLookup
                            // checks, in the same order, as WriteRow, otherwise header captions
                            // and data cells would fall out of alignment.
                            for (int j1 = 0; j1 <= l_dr.FieldCount - 1; j1++)
                            {
                                if (MDBExportUtils.SkipColumn(l_dr, j1, p_par.mdbClass, p_par.mdbApplication, p_par.FieldsToExport))
                                    continue;

                                string columnName = l_dr.GetName(j1);

                                GestioneLookup l_gestioneLookup = MDBExportUtils.GestioneLookup(columnName, p_par, l_columns_name);
                                columnName = l_gestioneLookup.col_name;
                                if (l_gestioneLookup.tocontinue)
                                    continue;

                                // controllo se il nome del campo è di tipo geometrico
                                if (MDBUtilities.isGeometryColumnByName(columnName))
                                {
                                    // Stores the reader ordinal j1, not the output column h,
                                    // because WriteRow compares it with its own reader ordinal j.
                                    l_geometryColumnIndex = j1;
                                }

                                //Se abbiamo una label in mdbclass allora la impomiamo

                                if (p_par.mdbClass != null && p_par.mdbClass.GetColumns()[columnName] != null)
                                {
                                    // With column groups enabled the caption becomes "Label
                                    // [GroupName]", for example "Nome [Anagrafica]".
                                    if (p_par.exportColumnGroups == true)
                                    {
                                        var l_mdbColumn = p_par.mdbClass.GetColumns()[columnName];
                                        columnName = l_mdbColumn.Label + " [" + l_mdbColumn.GroupName + "]";
                                    }
                                    else
                                    {
                                        columnName = p_par.mdbClass.GetColumns()[columnName].Label;
                                    }
                                }
                                else if (p_par.ColumnCaptions != null)
                                {
                                    //Se la label arriva come parametro allora la impostiamo
                                    string l_lookupCol = columnName.EndsWith("_lookup") ? columnName.Substring(0, columnName.Length - "_lookup".Length) : columnName;
                                    // When both a base column and its "_lookup" partner exist, one
                                    // caption labels both: with caption "Comune", column comune
                                    // becomes "Id Comune" and comune_lookup becomes "Comune
                                    // descrizione"; a caption already beginning with "id" in any
                                    // case is used unchanged for the base column.
                                    if (p_par.ColumnCaptions.ContainsKey(l_lookupCol) && l_columns_name.Contains(l_lookupCol) && l_columns_name.Contains(l_lookupCol + "_lookup"))
                                    {
                                        var l_caption = p_par.ColumnCaptions[l_lookupCol].ToLower();
                                        if (columnName.EndsWith("_lookup"))
                                        {
                                            columnName = p_par.ColumnCaptions[l_lookupCol] + " descrizione";
                                        }
                                        else if (!l_caption.StartsWith("id"))
                                        {
                                            columnName = "Id " + p_par.ColumnCaptions[l_lookupCol];
                                        }
                                        else
                                        {
                                            columnName = p_par.ColumnCaptions[l_lookupCol];
                                        }
                                    }
                                    else if (p_par.ColumnCaptions.ContainsKey(l_lookupCol))
                                    {
                                        // Any other column with a caption entry simply takes that
                                        // caption; columns without one keep their result-set name.
                                        columnName = p_par.ColumnCaptions[l_lookupCol];
                                    }
                                }


                                // Header
                                Cell cell = createTextCell(h + 1, 1, columnName, (uint)headerStyleIndex);

                                l_writer.WriteElement(cell);
                                // h counts only emitted header cells, so skipped columns leave no
                                // gaps in the column letters.
                                h += 1;
                            }

                            if (p_par.addLatLonColumnsFromGeometry)
                            {
                                // The two extra header cells go right after the last data column,
                                // matching where WriteRow appends the converted coordinates.
                                Cell cell = createTextCell(h + 1, 1, "Lat", (uint)headerStyleIndex);
                                l_writer.WriteElement(cell);

                                cell = createTextCell(h + 2, 1, "Long", (uint)headerStyleIndex);
                                l_writer.WriteElement(cell);
                                h += 1;
                            }

                            // Close Row
                            l_writer.WriteEndElement();
                            // Dati

                            int l_rowindex = 1;

                            // WriteRow gets the counters by value through the params object, so
                            // this local function copies back the progress values it returns and
                            // the next row continues from them.
                            void doWriteRow()
                            {
                                var ret = WriteRow(new WriteRowExcelParams()
                                {
                                    totalCount = l_totalCount,
                                    count = l_count,
                                    rowindex = l_rowindex,
                                    chunkCount = l_chunkCount,
                                    count_avanzamento = l_count_avanzamento,
                                    row = l_row,
                                    writer = l_writer,
                                    dr = l_dr,
                                    columns_name = l_columns_name,
                                    par = p_par,
                                    numberStyleId = l_numberStyleId,
                                    doubleStyleId = l_doubleStyleId,
                                    dateStyleId = l_dateStyleId,
                                    geometryColumnIndex = l_geometryColumnIndex,
                                    srid = l_srid,

                                    percentuale_avanzamento = l_percentuale_avanzamento,
                                    perc = l_perc,
                                    lastPerc = l_lastPerc
                                });

                                // Only perc, lastPerc and chunkCount are updated here; count and
                                // rowindex are increased by the read loops before each call.
                                l_perc = ret.perc;
                                l_lastPerc = ret.lastPerc;
                                l_chunkCount = ret.chunkCount;
                            }

                            if (p_sync)
                            {
                                while (l_dr.Read())
                                {
                                    l_count++;
                                    // Increased before writing, so the first record goes to row 2,
                                    // just below the header.
                                    l_rowindex++;
                                    l_chunkCount++;
                                    l_count_avanzamento++;

                                    doWriteRow();
                                }
                                // The reader is closed before the finally block closes the
                                // connection.
                                l_dr.Close();
                            }
                            else
                            {

                                while (await l_dr.ReadAsync())
                                {
                                    l_count++;
                                    l_rowindex++;
                                    l_chunkCount++;
                                    l_count_avanzamento++;

                                    doWriteRow();
                                }
                                l_dr.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Rethrows the caught exception; the finally block still runs, so the
                            // connection is closed on failure too.
                            throw ex;
                        }
                        finally
                        {
                            // Mirrors the open step: the connection is closed only when no
                            // transaction is active, leaving a transaction's connection open for
                            // its owner.
                            if (!p_par.mdbApplication.DbProvider.TransactionActive)
                                p_par.mdbApplication.DbProvider.Connection.Close();

                        }

                    }
                    else if (reader.IsStartElement)
                    {
                        // Every element outside SheetData is copied by opening it from the reader,
                        // which carries its attributes into the new part.
                        l_writer.WriteStartElement(reader);
                    }
                    else if (reader.IsEndElement)
                    {
                        l_writer.WriteEndElement();
                    }
                }

                reader.Close();
                // Both reader and writer must be closed before the part swap so the new worksheet
                // content is complete.
                l_writer.Close();

                // Delete the original worksheet part, and
                // then save the workbook.

                // Get the "sheets" collection.

                workbookPart.Workbook.Descendants<Sheet>().Where(s => s.Id.Value.Equals(origninalSheetId)).First().Id.Value = replacementPartId;
                // The Sheet entry is repointed to the new part first, then the original part is
                // deleted, leaving the workbook with one sheet under the original name.
                workbookPart.DeletePart(worksheetPart);
            }
            // Post-fill the delegate percentage, if not already done
            if (p_par.progressHandler != null && l_perc != 100)
            {
                // Fill the percentage up to 100% if there are any leftover
                p_par.progressHandler(100, l_chunkCount);
            }

            // The count is the number of records read, whether or not any progress was reported.
            return l_count;
        }
        /// <summary>
        /// Carries one row's inputs and the current progress state into WriteRow; the ints are
        /// copies of the caller's locals, so changes made here do not reach the caller except
        /// through WriteRowExcelRet.
        /// </summary>
        private class WriteRowExcelParams
        {
            public int totalCount { get; set; }
            public int count { get; set; }
            public int rowindex { get; set; }
            public int chunkCount { get; set; }
            public int count_avanzamento { get; set; }
            public Row row { get; set; }
            public OpenXmlWriter writer { get; set; }
            public System.Data.Common.DbDataReader dr { get; set; }
            public List<string> columns_name { get; set; }
            public QueryToFile_Par par { get; set; }
            public UInt32Value numberStyleId { get; set; }
            public UInt32Value doubleStyleId { get; set; }
            public UInt32Value dateStyleId { get; set; }
            public int geometryColumnIndex { get; set; }
            public string srid { get; set; }
            public int percentuale_avanzamento { get; set; }
            public int perc { get; set; }
            public int lastPerc { get; set; }
        };
        /// <summary>
        /// The progress values that WriteRow may change, returned so the caller's locals stay
        /// correct across rows.
        /// </summary>
        private class WriteRowExcelRet
        {
            public int perc { get; set; }
            public int lastPerc { get; set; }
            public int chunkCount { get; set; }
        };
        /// <summary>
        /// Writes one record as a row, picking the cell kind from the runtime type of each value,
        /// optionally appends Lat/Long cells from a POINT geometry, then calls the progress handler
        /// when a step boundary is crossed.
        /// </summary>
        private static WriteRowExcelRet WriteRow(WriteRowExcelParams p_par)
        {
            // Create row
            p_par.row.RowIndex = (uint)p_par.rowindex;

            // RowIndex must be set before this start tag is written, because the tag's attributes
            // are emitted now.
            p_par.writer.WriteStartElement(p_par.row);

            uint? l_styleId = null;
            int l_colIndex = 0;
            string l_wktValue = null;
            // l_colIndex counts output cells only, which keeps cell letters in step with the
            // header written by QueryToExcelAsync.
            for (int j = 0; j <= p_par.dr.FieldCount - 1; j++)
            {

                // Same skip and lookup checks as the header loop; changing one without the other
                // misaligns the columns.
                if (MDBExportUtils.SkipColumn(p_par.dr, j, p_par.par.mdbClass, p_par.par.mdbApplication, p_par.par.FieldsToExport))
                    continue;

                string l_columnName = p_par.dr.GetName(j);

                GestioneLookup l_gestioneLookup = MDBExportUtils.GestioneLookup(l_columnName, p_par.par, p_par.columns_name);
                l_columnName = l_gestioneLookup.col_name;
                if (l_gestioneLookup.tocontinue)
                    continue;

                Cell cell;

                MDBColumn l_column = null;
                if (p_par.par.mdbClass != null)
                {
                    // The column metadata is looked up by the name after lookup handling; a null
                    // result sends dates to the default date-time text.
                    l_column = p_par.par.mdbClass.GetColumns()[l_columnName];

                }

                DateTime l_dt;
                int l_intValue;
                double l_doubleValue;
                // The check runs on the runtime type name of the value, so a DBNull value never
                // enters this branch and ends up as empty text in the fallback branch.
                if (p_par.dr[j].GetType().Name.ToLower().Contains("datetime") && DateTime.TryParse(p_par.dr[j].ToString(), out l_dt))
                {
                    // Only columns listed in columnsUTC, compared without case, are converted, and
                    // only when the value is not already marked UTC: it is reinterpreted as UTC
                    // and shifted to local time.
                    if (p_par.par.convertDateToLocal && p_par.par.columnsUTC != null && p_par.par.columnsUTC.Any(p => String.Equals(p.FieldName, l_columnName, StringComparison.OrdinalIgnoreCase)) && l_dt.Kind != DateTimeKind.Utc)
                    {
                        l_dt = DateTime.SpecifyKind(l_dt, DateTimeKind.Utc);
                        l_dt = l_dt.ToLocalTime();
                    }

                    if (l_column != null)
                    {
                        if (!String.IsNullOrEmpty(l_column.OutputFormat))
                        {
                            // Dates are written as inline text in every branch, so the sheet shows
                            // them in the chosen format rather than as spreadsheet date serials.
                            cell = createTextCell(l_colIndex + 1, p_par.rowindex, l_dt.ToString(l_column.OutputFormat), null);
                        }
                        else
                        {
                            switch (l_column.DataType)
                            {
                                case EColumnDataType.Date:
                                    cell = createTextCell(l_colIndex + 1, p_par.rowindex, l_dt.ToString(p_par.par.DateFormat), null);
                                    break;
                                case EColumnDataType.Time:
                                    cell = createTextCell(l_colIndex + 1, p_par.rowindex, l_dt.ToString(p_par.par.TimeFormat), null);
                                    break;
                                default:
                                    // Columns typed neither Date nor Time get date and time joined
                                    // by a space, for example "dd/MM/yyyy HH:mm:ss".
                                    cell = createTextCell(l_colIndex + 1, p_par.rowindex, l_dt.ToString(p_par.par.DateFormat + " " + p_par.par.TimeFormat), null);
                                    break;
                            }

                        }
                    }
                    else
                    {
                        l_styleId = (uint)p_par.dateStyleId;
                        cell = createTextCell(l_colIndex + 1, p_par.rowindex, l_dt.ToString(p_par.par.DateFormat + " " + p_par.par.TimeFormat), null);
                    }
                }
                else if (!l_columnName.Contains("lookup") && p_par.dr[j].GetType().Name.ToLower().ContainsAny("int16", "int32", "int64") && int.TryParse(p_par.dr[j].ToString(), out l_intValue))
                {
                    l_styleId = (uint)p_par.numberStyleId;
                    cell = createValueCell(l_colIndex + 1, p_par.rowindex, l_intValue, l_styleId);
                }
                else if (!l_columnName.Contains("lookup") && p_par.dr[j].GetType().Name.ToLower().ContainsAny("float", "decimal", "double") && double.TryParse(p_par.dr[j].ToString(), out l_doubleValue))
                {
                    l_styleId = (uint)p_par.doubleStyleId;
                    // The comma is replaced with a dot so the stored value uses a dot as decimal
                    // separator under cultures that print a comma, for example "3,5" becomes
                    // "3.5".
                    cell = createValueCell(l_colIndex + 1, p_par.rowindex,
                      l_doubleValue.ToString().Replace(",", "."), l_styleId);
                }
                else
                {
                    // The fallback reads the value by the name GestioneLookup returned rather than
                    // by ordinal j, so that name decides which reader column supplies the text.
                    cell = createTextCell(l_colIndex + 1, p_par.rowindex,
                      p_par.dr.GetValue(p_par.dr.GetOrdinal(l_columnName)), null);
                }

                if (p_par.par.addLatLonColumnsFromGeometry)
                {
                    if (j == p_par.geometryColumnIndex)
                    {
                        // Only the WKT is kept here; it is converted after all regular cells so
                        // the coordinates land after the last data column.
                        l_wktValue = p_par.dr[j].ToString();
                    }
                }


                p_par.writer.WriteElement(cell);
                l_styleId = null;
                l_colIndex++;
            }

            // Non-POINT geometries and rows without a geometry value get no Lat/Long cells.
            if (p_par.par.addLatLonColumnsFromGeometry && l_wktValue != null && l_wktValue.Contains("POINT"))
            {

                try
                {
                    // Converts from the export SRID to EPSG 4326 so the coordinates are plain
                    // latitude and longitude.
                    GeomPoint l_p = MDBUtilities.ConvertPoint(new GeomPoint(l_wktValue), p_par.srid, "4326");
                    l_styleId = (uint)p_par.doubleStyleId;
                    Cell cell = createValueCell(l_colIndex + 1, p_par.rowindex,
                      l_p.lat.ToString().Replace(",", "."), l_styleId
                      );
                    p_par.writer.WriteElement(cell);

                    // Longitude goes in the column after latitude, matching the "Lat" then "Long"
                    // header order.
                    cell = createValueCell(l_colIndex + 2, p_par.rowindex,
                      l_p.lng.ToString().Replace(",", "."), l_styleId
                      );
                    p_par.writer.WriteElement(cell);
                }
                catch (Exception)
                {

                };
            }

            // Closes the row; every cell written above has to come before this end tag.
            p_par.writer.WriteEndElement();
            var ret = new WriteRowExcelRet();
            ret.perc = p_par.perc;
            ret.lastPerc = p_par.lastPerc;
            ret.chunkCount = p_par.chunkCount;
            //GESTIONE BARRA AVANZAMENTO
            if (p_par.par.progressHandler != null)
            {
                // Integer percentage, for example count 37 of totalCount 200 gives 18; the handler
                // fires only when the value changes and is a multiple of the step.
                ret.perc = p_par.count * 100 / p_par.totalCount;
                if (ret.perc != p_par.lastPerc && ret.perc % p_par.percentuale_avanzamento == 0)
                {
                    // gestisco l'invio  del messaggio di avanzamento al delegato solo per le percentuali volute
                    ret.lastPerc = ret.perc;

                    // The handler gets the percentage and the rows read since the last call;
                    // chunkCount then restarts at zero for the next interval.
                    p_par.par.progressHandler(ret.perc, p_par.chunkCount);//avviso dell'avanzamento
                    ret.chunkCount = 0;
                }
            }
            return ret;
            //FINE --GESTIONE BARRA AVANZAMENTO
        }

        /// <summary>
        /// Appends a font built from the given options and returns its index for use in a cell
        /// format; the name and size are added only when given, and the color defaults to black.
        /// </summary>
        private static UInt32Value createFont(Stylesheet styleSheet, string fontName,
          double? fontSize, bool isBold, bool isItalic = false,
          System.Drawing.Color? iColore = null, bool isUnderline = false)
        {
            // Create a font
            Font font = new Font();
            if (!string.IsNullOrEmpty(fontName))
            {
                FontName name = new FontName();
                name.Val = fontName;
                font.Append(name);
            }
            if (fontSize != null)
            {
                FontSize size = new FontSize();
                size.Val = (double)fontSize.Value;
                font.Append(size);
            }
            if (isBold)
            {
                Bold bold = new Bold();
                font.Append(bold);
            }
            if (isItalic)
            {
                Italic italic = new Italic();
                font.Append(italic);
            }
            if (isUnderline)
            {
                Underline underline = new Underline();
                font.Append(underline);
            }
            DocumentFormat.OpenXml.Spreadsheet.Color color = new DocumentFormat.OpenXml.Spreadsheet.Color();
            // The color is rebuilt with FromArgb so ColorTranslator.ToHtml returns "#RRGGBB"
            // instead of a known color name, and the "#" is removed to leave the six hex digits
            // the Rgb attribute expects.
            if (iColore != null)
                color.Rgb = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(iColore.Value.A, iColore.Value.R, iColore.Value.G, iColore.Value.B)).Replace("#", "");
            else
            {
                color.Rgb = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(0, 0, 0)).Replace("#", "");
            }

            font.Append(color);

            styleSheet.Fonts.Append(font);
            // The returned index is the Count attribute before it is increased, which equals the
            // new font's position only while Count matches the number of existing fonts; the same
            // holds for fills and cell formats.
            UInt32Value fontIndex = styleSheet.Fonts.Count;
            styleSheet.Fonts.Count++;
            return fontIndex;
        }

        /// <summary>
        /// Appends a solid fill in the given color and returns its index, using the same
        /// Count-based indexing as createFont.
        /// </summary>
        private static UInt32Value createFill(Stylesheet styleSheet, System.Drawing.Color fillColor)
        {
            // Create a fill
            Fill fill = new Fill(
              new PatternFill(
                new ForegroundColor()
                {
                    Rgb = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(fillColor.A, fillColor.R, fillColor.G, fillColor.B)).Replace("#", "")
                }
              )
              { PatternType = PatternValues.Solid }
            );
            styleSheet.Fills.Append(fill);
            UInt32Value fillIndex = styleSheet.Fills.Count;
            styleSheet.Fills.Count++;
            return fillIndex;
        }

        /// <summary>
        /// Appends a cell format that refers to the given font, fill and number format, any of
        /// which may be null, and returns its index for Cell.StyleIndex.
        /// </summary>
        private static UInt32Value createCellFormat(Stylesheet styleSheet, UInt32Value fontIndex, UInt32Value fillIndex, UInt32Value numberFormatId)
        {
            // Create a cell format
            CellFormat cellFormat = new CellFormat();
            if (fontIndex != null)
                cellFormat.FontId = fontIndex;
            if (fillIndex != null)
                cellFormat.FillId = fillIndex;
            if (numberFormatId != null)
            {
                cellFormat.NumberFormatId = numberFormatId;
                // ApplyNumberFormat is set so the spreadsheet applies the number format instead of
                // ignoring it.
                cellFormat.ApplyNumberFormat = BooleanValue.FromBoolean(true);
            }
            styleSheet.CellFormats.Append(cellFormat);
            UInt32Value cellFormatIndex = styleSheet.CellFormats.Count;
            styleSheet.CellFormats.Count++;
            return cellFormatIndex;
        }

        /// <summary>
        /// Turns a 1-based column number into letters in bijective base 26: 28 gives modulo 1 ('B')
        /// and then 1 ('A'), so "AB"; 26 gives "Z"; 0 or less gives an empty string.
        /// </summary>
        private static string getColumnName(int columnIndex)
        {
            int dividend = columnIndex;
            string columnName = String.Empty;
            int modulo;
            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                // Subtracting modulo before dividing keeps 26 from carrying, so 26 stays "Z" and
                // does not become "AZ".
                dividend = (int)((dividend - modulo) / 26);
            }
            return columnName;
        }


        /// <summary>
        /// Builds an inline-string cell, which needs no shared string table and so can be written
        /// straight into the stream.
        /// </summary>
        private static Cell createTextCell(int columnIndex, int rowIndex,
          object cellValue, uint? styleIndex)
        {
            // Create cell with text
            Cell cell = new Cell();
            cell.DataType = CellValues.InlineString;
            cell.CellReference = getColumnName(columnIndex) + rowIndex.ToString();
            if (styleIndex != null)
                cell.StyleIndex = (uint)styleIndex;
            InlineString inlineString = new InlineString();
            Text t = new Text();
            // The text is cleaned of characters XML cannot hold before it is put in the Text
            // element.
            t.Text = ReplaceHexadecimalSymbols(cellValue.ToString());
            inlineString.AppendChild(t);
            cell.AppendChild(inlineString);
            return cell;
        }

        /// <summary>
        /// There is a problem where the DocumentFormat.OpenXml library doesn't handle hexadecimal symbols.
        /// So here you can change, what you want to be replaced by what.
        /// 
        /// You'll need to call this method before setting any InnerText or InnerXml which may containt unusable symbols.
        /// </summary>
        private static string ReplaceHexadecimalSymbols(string txt)
        {
            // Matches any character other than tab, line feed, carriage return or those from space
            // to U+FFFD, and each match is removed.
            string t = "[^\x09\x0A\x0D\x20-\uFFFD]"; // caratteri ammessi in XML
            return System.Text.RegularExpressions.Regex.Replace(txt, t, "", System.Text.RegularExpressions.RegexOptions.Compiled);
        }
        
        /// <summary>
        /// No DataType is set, so the cell is read as a number; the value text must already use a
        /// dot as decimal separator, which the callers ensure.
        /// </summary>
        private static Cell createValueCell(int columnIndex, int rowIndex,
          object cellValue, uint? styleIndex)
        {
            // Create cell with value
            Cell cell = new Cell();
            cell.CellReference = getColumnName(columnIndex) + rowIndex.ToString();
            CellValue v = new CellValue();
            v.Text = cellValue.ToString();
            if (styleIndex != null)
                cell.StyleIndex = (uint)styleIndex;
            cell.AppendChild(v);
            return cell;
        }
    }
}
