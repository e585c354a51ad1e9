/*
 * Exports the rows of an SQL query to a file in one of several formats. The xlsx, ods and zipped
 * shapefile formats go to their own writers, while KML, GeoJSON and semicolon-separated text are
 * streamed row by row here. Each export opens the connection unless a transaction is active. When
 * a progress handler is set, it counts the rows first so the handler can be told the percentage
 * and the rows read since the last report. Every column passes through SkipColumn (export list,
 * class visibility, view permission) and GestioneLookup (dropping or substituting "_lookup"
 * columns) before its header or value is written. Each public entry point shares a private
 * implementation whose flag chooses blocking or asynchronous calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using TelneVia.DbProviderModels;
using TelneVia.Export;

namespace TelneVia
{
    public static class MDBExportUtils
    {

        /// <summary>
        /// Carries the settings and loop state that WriteRow needs for one row. The progress values
        /// go in here and come back through WriteRowRet, so the caller's loop keeps them from row
        /// to row.
        /// </summary>
        private class WriteRowParams
        {
            public int totalCount { get; set; }
            /// <summary>
            /// One-based number of the current row. WriteRow uses it for the percentage and to
            /// decide whether a GeoJSON row needs a leading comma.
            /// </summary>
            public int count { get; set; }
            public int rowindex { get; set; }
            /// <summary>
            /// Rows read since the last progress report; it is passed to the handler with each
            /// report and then reset to zero.
            /// </summary>
            public int chunkCount { get; set; }
            public int count_avanzamento { get; set; }
            public DbDataReader dr { get; set; }
            public List<string> columns_name { get; set; }
            public QueryToFile_Par par { get; set; }
            /// <summary>
            /// Reader index of the geometry column, found while building the text header. It stays
            /// -1 when there is none or the format is KML or GeoJSON.
            /// </summary>
            public int geometryColumnIndex { get; set; }
            /// <summary>
            /// Source SRID of the geometries, used as the source system when a point is converted
            /// to latitude and longitude.
            /// </summary>
            public string srid { get; set; }
            /// <summary>
            /// Progress step in percent: a report is sent only when the integer percentage is a
            /// multiple of it.
            /// </summary>
            public int percentuale_avanzamento { get; set; }
            public int perc { get; set; }
            /// <summary>
            /// Last percentage reported, so the same value is not reported twice.
            /// </summary>
            public int lastPerc { get; set; }
            /// <summary>
            /// Only the writer that matches the format is non-null; the other stays null.
            /// </summary>
            public GeoJSON gj { get; set; }
            public KML kml { get; set; }
        }

        /// <summary>
        /// Result of WriteRow: the text to write for the row, plus the updated progress values that
        /// the caller copies back into its locals.
        /// </summary>
        private class WriteRowRet
        {
            public int perc { get; set; }
            public int lastPerc { get; set; }
            public int chunkCount { get; set; }
            public string line { get; set; }
        }


        /// <summary>
        /// Formats other than xlsx, ods and shp.zip are written here. The values kml and geojson
        /// get their own writers; any other value, including an unknown one, produces
        /// semicolon-separated text with a header row. p_sync selects blocking or asynchronous
        /// database and reader calls, and the result is the number of data rows written.
        /// </summary>
        private static async Task<int> QueryToFileAsync(QueryToFile_Par p_par, bool p_sync)
        {
            if (p_par.format == "xlsx")
            {
                return await MDBExportExcelUtils.QueryToExcelAsync(p_par, p_sync);
            }
            if (p_par.format == "ods")
            {
                return await QueryToOdsAsync(p_par, p_sync);
            }
            if (p_par.format == "shp.zip")
            {
                return await SHP.QueryToShpAsync(p_par, p_sync);
            }
            int l_totalCount = 0;
            // Progress step in percent. It is lowered to 5 below when there are more than 100000
            // rows, so large exports report more often.
            int l_percentuale_avanzamento = 10;
            int l_count_avanzamento = 0;
            int l_count = 0;
            int l_chunkCount = 0;
            int l_perc = 0;
            int l_lastPerc = 0;
            // Saved so that the finally block can restore the timeout changed below, even when the
            // export throws.
            int l_originalTimeout = p_par.mdbApplication.db.CommandTimeout;
            try
            {
                p_par.mdbApplication.db.CommandTimeout = 300;
                if (p_par.mdbClass != null)
                {
                    p_par.mdbClass.GetColumns();
                }
                // When a transaction is active the connection is left as it is: it is not opened
                // here, and the finally block does not close it.
                if (!p_par.mdbApplication.DbProvider.TransactionActive)
                {
                    if (p_sync)
                    {
                        p_par.mdbApplication.db.OpenConnection();
                    }
                    else
                    {
                        await p_par.mdbApplication.db.OpenConnectionAsync();
                    }
                }
                if (p_par.progressHandler != null)
                {
                    // A total supplied by the caller skips the count query.
                    if (p_par.totalCount.HasValue)
                    {
                        l_totalCount = p_par.totalCount.Value;
                    }
                    else
                    {
                        // Counts the rows by wrapping the query as a subquery and removing its
                        // sort clause. For example, "select * from t order by name" with
                        // sortExpression "name" becomes "select count(1) from (select * from t
                        // )q". The removal is a plain text replace, so the clause goes only when
                        // it appears exactly as "order by " followed by the sort expression.
                        string countQuery = string.Format("select count(1) from ({0})q", p_par.query).Replace("order by " + p_par.sortExpression, "");
                        if (p_sync)
                        {
                            l_totalCount = MDBUtilities.ToInt(p_par.mdbApplication.DbProvider.ExecuteScalar(countQuery));
                        }
                        else
                        {
                            l_totalCount = MDBUtilities.ToInt(await p_par.mdbApplication.DbProvider.ExecuteScalarAsync(countQuery));
                        }
                    }

                    if (l_totalCount > 100000)
                    {
                        l_percentuale_avanzamento = 5;
                    }
                }
                // The table's own SRID is used when given, otherwise the application's. KML uses
                // it, GeoJSON compares it with the requested output SRID, and the text branch
                // converts Lat/Lon from it.
                string l_srid = string.IsNullOrEmpty(p_par.tableSrid) ? p_par.mdbApplication.SRID : p_par.tableSrid;
                DbDataReader l_dr = null;
                if (p_sync)
                {
                    l_dr = p_par.mdbApplication.DbProvider.ExecuteSelect(p_par.query);
                }
                else
                {
                    l_dr = await p_par.mdbApplication.DbProvider.ExecuteSelectAsync(p_par.query);
                }
                int l_geometryColumnIndex = -1;
                // Reader column names, used by GestioneLookup to check whether a column has a
                // "_lookup" sibling.
                List<string> l_columns_name = Enumerable.Range(0, l_dr.FieldCount).Select(l_dr.GetName).ToList();
                using (Stream fs = new FileStream(p_par.filePath, FileMode.Create, FileAccess.ReadWrite))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        string line = string.Empty;
                        KML kml = null;
                        GeoJSON gj = null;
                        // The first output depends on the format: the KML document header and
                        // folder start, the GeoJSON collection start, or the text header row.
                        if (p_par.format == "kml")
                        {
                            kml = new KML(l_srid);
                            line += kml.getHeader("export");
                            // With a class, the KML folder gets the class description, the names
                            // of its tooltip columns, a name-to-description caption map and the
                            // geometry column. When several columns are geometry-typed, the last
                            // one found is used.
                            if (p_par.mdbClass != null)
                            {
                                MDBColumns columns = p_par.mdbClass.GetColumns();
                                var columnCaptions = new Dictionary<string, string>();
                                string geometryColumn = string.Empty;
                                foreach (MDBColumn c in columns)
                                {
                                    columnCaptions[c.Name] = c.Description;
                                    if (c.DataType == EColumnDataType.SqlGeometry)
                                    {
                                        geometryColumn = c.Name;
                                    }
                                }
                                // A KML export with a class needs a geometry column; otherwise it
                                // stops here before any row is read, and the finally block still
                                // runs.
                                if (string.IsNullOrEmpty(geometryColumn))
                                {
                                    throw new Exception("Export KML solo per classi con geometria");
                                }
                                List<string> tooltipColumns = p_par.mdbClass.TooltipColumns.Select((MDBColumn mdbcol) => { return mdbcol.Name; }).ToList();
                                line += kml.startFolder(p_par.mdbClass.Description, tooltipColumns, columnCaptions, geometryColumn);
                            }
                            else
                            {
                                // Without a class, the folder uses fixed names and expects the
                                // geometry in a column named "geometry".
                                line += kml.startFolder("Layer", null, null, "geometry");
                            }
                        }
                        else if (p_par.format == "geojson")
                        {
                            gj = new GeoJSON();
                            // Reprojection is set up only when an output SRID is requested and it
                            // differs from the source SRID.
                            if (!string.IsNullOrEmpty(p_par.srid) && p_par.srid != l_srid)
                            {
                                gj.reprojectData(l_srid, p_par.srid);
                            }
                            // Default geometry column name, replaced by the class's first
                            // geometry-typed column when there is one.
                            string geometryColumn = "geometry";
                            if (p_par.mdbClass != null)
                            {
                                var geometryColumns = p_par.mdbClass.GetColumns();
                                MDBColumn mdbGeometryColumn = geometryColumns.FirstOrDefault(c => c.DataType == EColumnDataType.SqlGeometry);
                                if (mdbGeometryColumn != null)
                                {
                                    geometryColumn = mdbGeometryColumn.Name;
                                }
                            }
                            line += gj.startCollection(geometryColumn);
                        }
                        else
                        {
                            // Text header: one field per exported column, each preceded by a
                            // semicolon. The leading semicolon is cut off after the loop.
                            for (int columnIndex = 0; columnIndex <= l_dr.FieldCount - 1; columnIndex++)
                            {
                                if (!SkipColumn(l_dr, columnIndex, p_par.mdbClass, p_par.mdbApplication, p_par.FieldsToExport))
                                {
                                    string l_columnName = l_dr.GetName(columnIndex);
                                    // In lookup mode the name may now be the "_lookup" sibling. A
                                    // true tocontinue means the column is left out of both the
                                    // header and the rows.
                                    GestioneLookup gl = GestioneLookup(l_columnName, p_par, l_columns_name);
                                    l_columnName = gl.col_name;
                                    if (!gl.tocontinue)
                                    {
                                        // Remembered so that WriteRow can read the WKT of this
                                        // column when it builds the Lat/Lon fields.
                                        if (MDBUtilities.isGeometryColumnByName(l_columnName))
                                        {
                                            l_geometryColumnIndex = columnIndex;
                                        }
                                        // With column groups, the caption comes from the class
                                        // column that matches the reader's original name. For
                                        // example, description "Via" in group "Indirizzo" gives
                                        // "Via [Indirizzo]".
                                        if (p_par.mdbClass != null && p_par.exportColumnGroups == true)
                                        {
                                            MDBColumn col = p_par.mdbClass.GetColumns().Where((MDBColumn x) => x.Name == l_dr.GetName(columnIndex)).First();
                                            l_columnName = col.Description + " [" + col.GroupName + "]";
                                        }
                                        else if (p_par.ColumnCaptions != null)
                                        {
                                            // Captions are keyed by the base name, so a "_lookup"
                                            // suffix is removed first. When the export list also
                                            // names this column's "_lookup" sibling, the column
                                            // gets an "ID " prefix: "comune" with caption "Comune"
                                            // becomes "ID Comune".
                                            string colname = l_columnName.EndsWith("_lookup") ? l_columnName.Substring(0, l_columnName.Length - "_lookup".Length) : l_columnName;
                                            if (p_par.ColumnCaptions.ContainsKey(colname))
                                            {
                                                if (p_par.FieldsToExport != null && p_par.FieldsToExport.Contains(l_columnName + "_lookup"))
                                                {
                                                    l_columnName = "ID " + p_par.ColumnCaptions[colname];
                                                }
                                                else
                                                {
                                                    l_columnName = p_par.ColumnCaptions[colname];
                                                }
                                            }
                                        }
                                        // Tabs, line breaks and semicolons are removed so that a
                                        // caption cannot add fields or lines to the header row.
                                        line += string.Format(";{0}", Regex.Replace(l_columnName, @"\t|\n|\r|;", ""));
                                    }
                                }
                            }
                            // These two headers match the two fields that WriteRow appends for
                            // point geometries.
                            if (p_par.addLatLonColumnsFromGeometry)
                            {
                                line += ";Lat;Lon";
                            }
                            // Drops the leading semicolon left by the first field.
                            line = line.Substring(1);
                        }
                        // The blocking and asynchronous branches are the same loop apart from the
                        // reader and writer calls, so a change to one must be made to the other.
                        if (p_sync)
                        {
                            if (!p_par.skipHeaderRow)
                            {
                                sw.WriteLine(line);
                            }
                            // Each row's progress state goes into WriteRow and the returned values
                            // replace the locals. This is how the percentage, the last report and
                            // the chunk count carry over between rows.
                            while (l_dr.Read())
                            {
                                l_count++;
                                l_chunkCount++;
                                l_count_avanzamento++;
                                WriteRowRet wrr = WriteRow(new WriteRowParams
                                {
                                    totalCount = l_totalCount,
                                    count = l_count,
                                    chunkCount = l_chunkCount,
                                    count_avanzamento = l_count_avanzamento,

                                    dr = l_dr,
                                    columns_name = l_columns_name,
                                    par = p_par,
                                    geometryColumnIndex = l_geometryColumnIndex,
                                    srid = l_srid,
                                    percentuale_avanzamento = l_percentuale_avanzamento,
                                    perc = l_perc,
                                    lastPerc = l_lastPerc,
                                    gj = gj,
                                    kml = kml
                                });
                                l_perc = wrr.perc;
                                l_lastPerc = wrr.lastPerc;
                                l_chunkCount = wrr.chunkCount;
                                sw.WriteLine(wrr.line);
                            }
                            l_dr.Close();
                        }
                        else
                        {
                            if (!p_par.skipHeaderRow)
                            {
                                await sw.WriteLineAsync(line);
                            }
                            while (await l_dr.ReadAsync())
                            {
                                l_count++;
                                l_chunkCount++;
                                l_count_avanzamento++;
                                WriteRowRet wrr = WriteRow(new WriteRowParams
                                {
                                    totalCount = l_totalCount,
                                    count = l_count,
                                    chunkCount = l_chunkCount,
                                    count_avanzamento = l_count_avanzamento,

                                    dr = l_dr,
                                    columns_name = l_columns_name,
                                    par = p_par,
                                    geometryColumnIndex = l_geometryColumnIndex,
                                    srid = l_srid,
                                    percentuale_avanzamento = l_percentuale_avanzamento,
                                    perc = l_perc,
                                    lastPerc = l_lastPerc,
                                    gj = gj,
                                    kml = kml
                                });
                                l_perc = wrr.perc;
                                l_lastPerc = wrr.lastPerc;
                                l_chunkCount = wrr.chunkCount;
                                await sw.WriteLineAsync(wrr.line);
                            }

                            l_dr.Close();
                        }
                        // Closing elements are written after the last row. Both modes use the
                        // asynchronous writer calls here.
                        if (p_par.format == "kml")
                        {
                            await sw.WriteLineAsync(kml.endFolder());
                            await sw.WriteLineAsync(kml.getFooter());
                        }
                        else if (p_par.format == "geojson")
                        {
                            await sw.WriteLineAsync(gj.endCollection());
                        }
                        sw.Close();
                    }
                // WriteRow never reports 100, so this call is the only 100 report. It passes the
                // rows read since the previous report.
                if (p_par.progressHandler != null)
                {
                    p_par.progressHandler(100, l_chunkCount);
                }
                return l_count;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure. It closes the connection only when no
                // transaction is active, matching the open at the start, and restores the saved
                // command timeout.
                if (!p_par.mdbApplication.DbProvider.TransactionActive)
                {
                    p_par.mdbApplication.DbProvider.Connection.Close();
                }
                p_par.mdbApplication.db.CommandTimeout = l_originalTimeout;
            }

        }

        /// <summary>
        /// Formats the reader's current row for the export format and updates progress. It does not
        /// advance the reader; the caller's loop calls Read.
        /// </summary>
        private static WriteRowRet WriteRow(WriteRowParams p_par)
        {
            string line = string.Empty;
            if (p_par.par.format == "kml")
            {
                Dictionary<string, dynamic> dic = new Dictionary<string, dynamic>();
                List<string> l_columns_name = Enumerable.Range(0, p_par.dr.FieldCount).Select(p_par.dr.GetName).ToList();
                // With a class, only columns that pass SkipColumn and GestioneLookup are exported.
                // Values are read by the possibly redirected name, so in lookup mode the key
                // "x_lookup" carries the description in place of "x".
                if (p_par.par.mdbClass != null)
                {
                    foreach (int i in Enumerable.Range(0, p_par.dr.FieldCount))
                    {
                        if (!SkipColumn(p_par.dr, i, p_par.par.mdbClass, p_par.par.mdbApplication, p_par.par.FieldsToExport))
                        {
                            string col = p_par.dr.GetName(i);
                            GestioneLookup gl = GestioneLookup(col, p_par.par, l_columns_name);
                            col = gl.col_name;
                            if (!gl.tocontinue)
                            {
                                var val = p_par.dr.GetValue(p_par.dr.GetOrdinal(col));
                                dic.Add(col, val);
                            }
                        }
                    }
                }
                else
                {
                    // Without a class, every reader column goes into the dictionary under its own
                    // name.
                    dic = Enumerable.Range(0, p_par.dr.FieldCount).ToDictionary(p_par.dr.GetName, p_par.dr.GetValue);
                }
                line = p_par.kml.exportRow(dic);
            }
            else if (p_par.par.format == "geojson")
            {
                // Every row after the first is preceded by a comma, so consecutive features form a
                // JSON list inside the collection. GeoJSON rows include every column, with no
                // SkipColumn or lookup handling.
                if (p_par.count > 1)
                {
                    line += ",";
                }
                line += p_par.gj.exportRow(Enumerable.Range(0, p_par.dr.FieldCount).ToDictionary(p_par.dr.GetName, p_par.dr.GetValue));
            }
            else
            {
                // WKT of the geometry column, captured only when Lat/Lon fields are requested.
                string p_wktGeo = null;
                for (int i = 0; i <= p_par.dr.FieldCount - 1; i++)
                {
                    if (!SkipColumn(p_par.dr, i, p_par.par.mdbClass, p_par.par.mdbApplication, p_par.par.FieldsToExport))
                    {
                        string l_columnName = p_par.dr.GetName(i);
                        GestioneLookup gl = GestioneLookup(l_columnName, p_par.par, p_par.columns_name);
                        l_columnName = gl.col_name;
                        if (!gl.tocontinue)
                        {
                            // The null test uses the column at index i, while the value below is
                            // read by the possibly redirected name. A null writes an empty field,
                            // which keeps the field count.
                            if (p_par.dr[i] is DBNull)
                            {
                                line += string.Format(";");
                            }
                            else
                            {
                                if (p_par.par.addLatLonColumnsFromGeometry)
                                {
                                    if (i == p_par.geometryColumnIndex)
                                    {
                                        // Only the geometry column found during the header pass is
                                        // captured, and only when its value is not null.
                                        p_wktGeo = p_par.dr[i].ToString();
                                    }
                                }
                                var obj = p_par.dr.GetValue(p_par.dr.GetOrdinal(l_columnName));
                                // For columns listed as UTC (name matched ignoring case), a
                                // DateTime whose Kind is not Utc is marked as UTC and converted to
                                // local time. A value whose Kind is already Utc is written
                                // unchanged. Columns listed here must hold DateTime values for the
                                // cast.
                                if (p_par.par.convertDateToLocal && p_par.par.columnsUTC != null &&
                                    p_par.par.columnsUTC.Any(p => string.Equals(p.FieldName, l_columnName, StringComparison.OrdinalIgnoreCase)))
                                {
                                    DateTime dt = (DateTime)obj;
                                    if (dt.Kind != DateTimeKind.Utc)
                                    {
                                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                        obj = dt.ToLocalTime();
                                    }
                                }
                                // Uses the same cleaning as the header, so a value cannot add
                                // fields or lines.
                                line += string.Format(";{0}", Regex.Replace(obj.ToString(), @"\t|\n|\r|;", ""));
                            }
                        }
                    }
                }
                if (p_par.par.addLatLonColumnsFromGeometry)
                {
                    // Only point geometries get coordinates: the WKT is converted from the source
                    // SRID to EPSG:4326 and written as latitude, then longitude. Conversion errors
                    // are ignored. In that case, and for other geometry types or a null geometry,
                    // no Lat/Lon fields are added to the row.
                    if (!string.IsNullOrEmpty(p_wktGeo))
                    {
                        if (p_wktGeo.Contains("POINT"))
                        {
                            try
                            {
                                GeomPoint gp = MDBUtilities.ConvertPoint(new GeomPoint(p_wktGeo), p_par.srid, "4326");
                                line += string.Format(";{0};{1}", gp.lat, gp.lng);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // Removes the leading semicolon left by the first field.
                line = line.Substring(1);
            }
            // Starts from the incoming progress values, so they pass through unchanged when there
            // is no handler or no report is due.
            var res = new WriteRowRet
            {
                line = line,
                perc = p_par.perc,
                lastPerc = p_par.lastPerc,
                chunkCount = p_par.chunkCount
            };
            if (p_par.par.progressHandler != null)
            {
                // Integer percentage of rows done; for example, row 25 of 250 gives 10. A report
                // is sent only when the value differs from the last report, is a multiple of the
                // step and is below 100. With step 10, row 25 reports (10, chunk count) and resets
                // the chunk count, while row 26 gives 10 again and sends nothing.
                res.perc = (p_par.count * 100) / p_par.totalCount;
                if (res.perc != p_par.lastPerc)
                {
                    if (res.perc % p_par.percentuale_avanzamento == 0)
                    {
                        if (res.perc < 100)
                        {
                            res.lastPerc = res.perc;
                            p_par.par.progressHandler(res.perc, p_par.chunkCount);
                            res.chunkCount = 0;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Builds an OpenDocument spreadsheet in memory from the Ods template and saves it to the
        /// file path. The template's tables are replaced by one sheet holding a header row and one
        /// row per record, with every cell typed as a string. Unlike the text export, it leaves the
        /// command timeout unchanged. Returns the number of data rows.
        /// </summary>
        private static async Task<int> QueryToOdsAsync(QueryToFile_Par p_par, bool p_sync)
        {
            int l_totalCount = 0;
            int l_percentuale_avanzamento = 10;
            int l_count_avanzamento = 0;
            int l_count = 0;
            int l_chunkCount = 0;
            int l_perc = 0;
            int l_lastPerc = 0;
            try
            {
                // Uses the class column call that matches p_sync.
                if (p_par.mdbClass != null)
                {
                    if (p_sync)
                    {
                        p_par.mdbClass.GetColumns();
                    }
                    else
                    {
                        await p_par.mdbClass.GetColumnsAsync();
                    }
                }
                // The connection is opened only when no transaction is active; the finally block
                // closes it under the same condition.
                if (!p_par.mdbApplication.DbProvider.TransactionActive)
                {
                    if (p_sync)
                    {
                        p_par.mdbApplication.db.OpenConnection();
                    }
                    else
                    {
                        await p_par.mdbApplication.db.OpenConnectionAsync();
                    }
                }
                if (p_par.progressHandler != null)
                {
                    if (p_par.totalCount.HasValue)
                    {
                        l_totalCount = p_par.totalCount.Value;
                    }
                    else
                    {
                        // Same count query as the text export: the query becomes a subquery and
                        // its "order by" clause is removed by plain text replacement.
                        string countQuery = string.Format("select count(1) from ({0})q", p_par.query).Replace("order by " + p_par.sortExpression, "");
                        if (p_sync)
                        {
                            l_totalCount = MDBUtilities.ToInt(p_par.mdbApplication.DbProvider.ExecuteScalar(countQuery));
                        }
                        else
                        {
                            l_totalCount = MDBUtilities.ToInt(await p_par.mdbApplication.DbProvider.ExecuteScalarAsync(countQuery));
                        }
                    }
                    if (l_totalCount > 100000)
                    {
                        l_percentuale_avanzamento = 5;
                    }
                }
                DbDataReader l_dr;
                if (p_sync)
                {
                    l_dr = p_par.mdbApplication.DbProvider.ExecuteSelect(p_par.query);
                }
                else
                {
                    l_dr = await p_par.mdbApplication.DbProvider.ExecuteSelectAsync(p_par.query);
                }
                Ods ods = new Ods();
                XmlDocument odscontent = new XmlDocument();
                odscontent.LoadXml(ods.content);
                XmlNamespaceManager l_xmlNamespaceManager = ods.InitializeXmlNamespaceManager(odscontent);
                // The template's existing tables are removed so the sheet built here is the only
                // one. Item(0) requires the template to hold at least one table, whose parent is
                // the spreadsheet element.
                var tables = odscontent.SelectNodes("/office:document-content/office:body/office:spreadsheet/table:table", l_xmlNamespaceManager);
                XmlNode officeSpreadSheetElement = tables.Item(0).ParentNode;
                foreach (XmlNode tableNode in tables)
                {
                    officeSpreadSheetElement.RemoveChild(tableNode);
                }
                // The single sheet that receives the header row and every data row.
                XmlNode tableDocNode = odscontent.CreateElement("table:table", ods.GetNamespaceUri("table"));
                XmlAttribute nameAttributeOfTableDocNode = odscontent.CreateAttribute("table:name", ods.GetNamespaceUri("table"));
                nameAttributeOfTableDocNode.Value = "Foglio1";
                tableDocNode.Attributes.Append(nameAttributeOfTableDocNode);
                officeSpreadSheetElement.AppendChild(tableDocNode);

                //create header
                XmlNode headerColumnDocNode = odscontent.CreateElement("table:table-column", ods.GetNamespaceUri("table"));
                tableDocNode.AppendChild(headerColumnDocNode);

                XmlNode headerRowDocNode = odscontent.CreateElement("table:table-row", ods.GetNamespaceUri("table"));
                tableDocNode.AppendChild(headerRowDocNode);

                // Number of exported columns, used for number-columns-repeated.
                int count = 0;
                List<string> l_columns_name = Enumerable.Range(0, l_dr.FieldCount).Select(l_dr.GetName).ToList();
                for (int i = 0; i <= l_dr.FieldCount - 1; i++)
                {
                    if (!SkipColumn(l_dr, i, p_par.mdbClass, p_par.mdbApplication, p_par.FieldsToExport))
                    {
                        string column = l_dr.GetName(i);
                        GestioneLookup gl = GestioneLookup(column, p_par, l_columns_name);
                        column = gl.col_name;
                        if (!gl.tocontinue)
                        {
                            if (p_par.ColumnCaptions != null)
                            {
                                string colname = column.EndsWith("_lookup") ? column.Substring(0, column.Length - "_lookup".Length) : column;
                                // When the reader has both a column and its "_lookup" sibling, the
                                // captions tell them apart. With caption "Comune", "comune_lookup"
                                // becomes "Comune descrizione" and "comune" becomes "Id Comune". A
                                // caption that already starts with "id" (ignoring case) is kept as
                                // it is. Otherwise any matching caption replaces the name.
                                if (p_par.ColumnCaptions.ContainsKey(colname) && l_columns_name.Contains(colname) && l_columns_name.Contains(colname+ "_lookup"))
                                {
                                    string val = p_par.ColumnCaptions[colname].ToLower();
                                    if (column.EndsWith("_lookup"))
                                    {
                                        column = p_par.ColumnCaptions[colname] + " descrizione";
                                    }
                                    else if (!val.StartsWith("id"))
                                    {
                                        column = "Id " + p_par.ColumnCaptions[colname];
                                    }
                                    else
                                    {
                                        column = p_par.ColumnCaptions[colname];
                                    }

                                }
                                else if (p_par.ColumnCaptions.ContainsKey(colname))
                                {
                                    column = p_par.ColumnCaptions[colname];
                                }
                            }
                            count++;
                            XmlNode cellAsHeaderRowDocNode = odscontent.CreateElement("table:table-cell", ods.GetNamespaceUri("table"));
                            headerRowDocNode.AppendChild(cellAsHeaderRowDocNode);
                            XmlAttribute attrValueTypeOfParagraphInCellOfCellRow = odscontent.CreateAttribute("office:value-type", ods.GetNamespaceUri("office"));
                            attrValueTypeOfParagraphInCellOfCellRow.Value = "string";
                            cellAsHeaderRowDocNode.Attributes.Append(attrValueTypeOfParagraphInCellOfCellRow);
                            XmlElement paragraphValueInCellOfCellRowOfHeaderRow = odscontent.CreateElement("text:p", ods.GetNamespaceUri("text"));
                            // Header text is lowercased and cleaned of tabs, line breaks, NUL
                            // characters and semicolons; for example, "Id Comune" is written as
                            // "id comune". NUL is removed because it cannot appear in XML text.
                            paragraphValueInCellOfCellRowOfHeaderRow.InnerText = string.Format("{0}", Regex.Replace(column.ToLower(), @"\t|\n|\r|\0|;", ""));
                            cellAsHeaderRowDocNode.AppendChild(paragraphValueInCellOfCellRowOfHeaderRow);
                        }
                    }
                }
                // Set after the loop, because the number of exported columns is known only then.
                XmlAttribute attrNumOfColRepforHeaderColumnDocNode = odscontent.CreateAttribute("table:number-columns-repeated", ods.GetNamespaceUri("table"));
                attrNumOfColRepforHeaderColumnDocNode.Value = count.ToString();
                headerColumnDocNode.Attributes.Append(attrNumOfColRepforHeaderColumnDocNode);

                //contents
                if (p_sync)
                {
                    // Each record becomes a table row. This branch differs from the asynchronous
                    // one only in Read versus ReadAsync, so the two must be changed together.
                    while (l_dr.Read())
                    {
                        l_count++;
                        l_chunkCount++;
                        l_count_avanzamento++;

                        XmlNode rowDocNode = odscontent.CreateElement("table:table-row", ods.GetNamespaceUri("table"));
                        tableDocNode.AppendChild(rowDocNode);

                        for (int i = 0; i <= l_dr.FieldCount - 1; i++)
                        {
                            if (!SkipColumn(l_dr, i, p_par.mdbClass, p_par.mdbApplication, p_par.FieldsToExport))
                            {
                                string l_col_name = l_dr.GetName(i);
                                GestioneLookup gl = GestioneLookup(l_col_name, p_par, l_columns_name);
                                l_col_name = gl.col_name;
                                if (!gl.tocontinue)
                                {
                                    XmlNode cellDocNode = odscontent.CreateElement("table:table-cell", ods.GetNamespaceUri("table"));
                                    rowDocNode.AppendChild(cellDocNode);
                                    XmlAttribute attrValueTypeOfCellDocNode = odscontent.CreateAttribute("office:value-type", ods.GetNamespaceUri("office"));
                                    attrValueTypeOfCellDocNode.Value = "string";
                                    cellDocNode.Attributes.Append(attrValueTypeOfCellDocNode);
                                    // A null becomes an empty paragraph, so every row keeps the
                                    // same number of cells as the header.
                                    if (l_dr[i] is DBNull)
                                    {
                                        XmlElement paragraphValueInCellOfCellRow = odscontent.CreateElement("text:p", ods.GetNamespaceUri("text"));
                                        paragraphValueInCellOfCellRow.InnerText = "";
                                        cellDocNode.AppendChild(paragraphValueInCellOfCellRow);
                                    }
                                    else
                                    {
                                        XmlElement paragraphValueInCellOfCellDocNode = odscontent.CreateElement("text:p", ods.GetNamespaceUri("text"));
                                        // Read by the possibly redirected name, so in lookup mode
                                        // this is the description value.
                                        var obj = l_dr.GetValue(l_dr.GetOrdinal(l_col_name));
                                        if (p_par.convertDateToLocal && p_par.columnsUTC != null &&
                                            p_par.columnsUTC.Any(p => string.Equals(p.FieldName, l_col_name, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            DateTime dt = (DateTime)obj;
                                            if (dt.Kind != DateTimeKind.Utc)
                                            {
                                                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                                obj = dt.ToLocalTime();
                                            }
                                        }
                                        paragraphValueInCellOfCellDocNode.InnerText = string.Format("{0}", Regex.Replace(obj.ToString(), @"\t|\n|\r|\0|;", ""));
                                        cellDocNode.AppendChild(paragraphValueInCellOfCellDocNode);
                                    }
                                }
                            }
                        }
                        if (p_par.progressHandler != null)
                        {
                            // Same integer percentage and step rule as WriteRow, except that 100
                            // is reported inside the loop. The file is saved just before that
                            // report, so the handler sees a finished file. For example, with 200
                            // rows and step 10, row 200 gives 100, the document is saved and (100,
                            // rows since row 180) is reported.
                            l_perc = (l_count * 100) / l_totalCount;
                            if (l_perc != l_lastPerc)
                            {
                                if (l_perc % l_percentuale_avanzamento == 0)
                                {
                                    l_lastPerc = l_perc;
                                    if (l_perc >= 100)
                                    {
                                        ods.CreateFile(p_par.filePath, odscontent);
                                    }
                                    p_par.progressHandler(l_perc, l_chunkCount);
                                    l_chunkCount = 0;
                                }
                            }
                        }
                    }
                    l_dr.Close();
                }
                else
                {
                    while (await l_dr.ReadAsync())
                    {
                        l_count++;
                        l_chunkCount++;
                        l_count_avanzamento++;

                        XmlNode rowDocNode = odscontent.CreateElement("table:table-row", ods.GetNamespaceUri("table"));
                        tableDocNode.AppendChild(rowDocNode);

                        for (int i = 0; i <= l_dr.FieldCount - 1; i++)
                        {
                            if (!SkipColumn(l_dr, i, p_par.mdbClass, p_par.mdbApplication, p_par.FieldsToExport))
                            {
                                string l_col_name = l_dr.GetName(i);
                                GestioneLookup gl = GestioneLookup(l_col_name, p_par, l_columns_name);
                                l_col_name = gl.col_name;
                                if (!gl.tocontinue)
                                {
                                    XmlNode cellDocNode = odscontent.CreateElement("table:table-cell", ods.GetNamespaceUri("table"));
                                    rowDocNode.AppendChild(cellDocNode);
                                    XmlAttribute attrValueTypeOfCellDocNode = odscontent.CreateAttribute("office:value-type", ods.GetNamespaceUri("office"));
                                    attrValueTypeOfCellDocNode.Value = "string";
                                    cellDocNode.Attributes.Append(attrValueTypeOfCellDocNode);
                                    if (l_dr[i] is DBNull)
                                    {
                                        XmlElement paragraphValueInCellOfCellRow = odscontent.CreateElement("text:p", ods.GetNamespaceUri("text"));
                                        paragraphValueInCellOfCellRow.InnerText = "";
                                        cellDocNode.AppendChild(paragraphValueInCellOfCellRow);
                                    }
                                    else
                                    {
                                        XmlElement paragraphValueInCellOfCellDocNode = odscontent.CreateElement("text:p", ods.GetNamespaceUri("text"));
                                        var obj = l_dr.GetValue(l_dr.GetOrdinal(l_col_name));
                                        if (p_par.convertDateToLocal && p_par.columnsUTC != null &&
                                            p_par.columnsUTC.Any(p => string.Equals(p.FieldName, l_col_name, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            DateTime dt = (DateTime)obj;
                                            if (dt.Kind != DateTimeKind.Utc)
                                            {
                                                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                                obj = dt.ToLocalTime();
                                            }
                                        }
                                        paragraphValueInCellOfCellDocNode.InnerText = string.Format("{0}", Regex.Replace(obj.ToString(), @"\t|\n|\r|\0|;", ""));
                                        cellDocNode.AppendChild(paragraphValueInCellOfCellDocNode);
                                    }
                                }
                            }
                        }
                        if (p_par.progressHandler != null)
                        {
                            // Same progress rule as the blocking branch, including saving the file
                            // before the 100 report.
                            l_perc = (l_count * 100) / l_totalCount;
                            if (l_perc != l_lastPerc)
                            {
                                if (l_perc % l_percentuale_avanzamento == 0)
                                {
                                    l_lastPerc = l_perc;
                                    if (l_perc >= 100)
                                    {
                                        ods.CreateFile(p_par.filePath, odscontent);
                                    }
                                    p_par.progressHandler(l_perc, l_chunkCount);
                                    l_chunkCount = 0;
                                }
                            }
                        }
                    }
                    l_dr.Close();
                }
                // When the loop already reported 100, the file was saved there and this block is
                // skipped. Otherwise the file is saved here: with no handler, with an empty
                // result, or when the row count never reaches the total. The final 100 report is
                // sent only if some percentage above 0 was computed, so an empty result saves the
                // file but reports nothing.
                if (l_perc != 100)
                {
                    ods.CreateFile(p_par.filePath, odscontent);
                    if (p_par.progressHandler != null && l_perc > 0)
                    {
                        p_par.progressHandler(100, l_chunkCount);
                    }
                }
                return l_count;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the connection only when no transaction is active, matching the open at
                // the start.
                if (!p_par.mdbApplication.DbProvider.TransactionActive)
                {
                    p_par.mdbApplication.DbProvider.Connection.Close();
                }
            }

        }

        /// <summary>
        /// Blocking entry point: runs the shared implementation with p_sync true, which takes the
        /// blocking database calls, and waits for it. GetAwaiter().GetResult() rethrows the
        /// original exception rather than an AggregateException.
        /// </summary>
        public static int QueryToFile(QueryToFile_Par p_par)
        {
            return QueryToFileAsync(p_par, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Asynchronous extension entry point; the task's result is the number of data rows
        /// written.
        /// </summary>
        public static Task<int> QueryToFileAsync(this QueryToFile_Par p_par)
        {
            return QueryToFileAsync(p_par, false);
        }

        /// <summary>
        /// Decides whether reader column p_ColIndex is left out. If the export list is null, empty
        /// or contains "*", every column passes the list check. Otherwise a column must be listed,
        /// and a "_lookup" column (suffix in any case) also passes when its base name is listed.
        /// For example, ["comune"] keeps "comune" and "comune_lookup" but drops "provincia". List
        /// names are compared case-sensitively.
        /// </summary>
        private static async Task<bool> SkipColumnAsync(IDataReader p_dr, int p_ColIndex, MDBClass p_class, MDBApplication p_app, string[] FieldsToExport, bool p_sync)
        {
            if (FieldsToExport != null && FieldsToExport.Length > 0 && !FieldsToExport.Contains("*"))
            {
                if (p_dr.GetName(p_ColIndex).ContainsCaseInsensitive("_LOOKUP"))
                {
                    string l_campoLookup = Regex.Replace(p_dr.GetName(p_ColIndex), "_lookup", "", RegexOptions.IgnoreCase);
                    if (!FieldsToExport.Contains(l_campoLookup) && !FieldsToExport.Contains(p_dr.GetName(p_ColIndex)))
                    {
                        return true;
                    }
                }
                else
                {
                    if (!FieldsToExport.Contains(p_dr.GetName(p_ColIndex)))
                    {
                        return true;
                    }
                }
            }
            // Without a class, only the export list decides.
            if (p_class == null)
            {
                return false;
            }
            // Fetches the class columns with the call style that matches p_sync, before the
            // synchronous GetColumns calls below.
            if (p_sync)
            {
                p_class.GetColumns();
            }
            else
            {
                await p_class.GetColumnsAsync();
            }
            bool skipcolumn = false;
            // A "_lookup" column is judged by its base class column, found by the uppercased name
            // with the suffix removed. The column is skipped when the class has no such column or
            // it is not Visible. Unless security is skipped, it is also skipped when its View
            // permission is Denied. The || short-circuits, so the permission is read only for a
            // column that exists.
            if (p_dr.GetName(p_ColIndex).ToUpper().Contains("_LOOKUP"))
            {
                string l_name = p_dr.GetName(p_ColIndex).ToUpper().Replace("_LOOKUP", "");
                skipcolumn = p_class.GetColumns()[l_name] == null || !p_class.GetColumns()[l_name].Visible;
                if (!p_app.DbProvider.SkipSecurity)
                {
                    skipcolumn = skipcolumn || p_class.GetColumns()[l_name].Permissions.View == ESecurityState.Denied;
                }
            }
            else
            {
                // Other columns are looked up under their reader name as given, with the same
                // visibility and permission rules.
                skipcolumn = p_class.GetColumns()[p_dr.GetName(p_ColIndex)] == null || !p_class.GetColumns()[p_dr.GetName(p_ColIndex)].Visible;
                if (!p_app.DbProvider.SkipSecurity)
                {
                    skipcolumn = skipcolumn || p_class.GetColumns()[p_dr.GetName(p_ColIndex)].Permissions.View == ESecurityState.Denied;
                }
            }
            return skipcolumn;
        }

        /// <summary>
        /// Asynchronous public form of the check.
        /// </summary>
        public static Task<bool> SkipColumnAsync(IDataReader p_dr, int p_ColIndex, MDBClass p_class, MDBApplication p_app, string[] FieldsToExport = null)
        {
            return SkipColumnAsync(p_dr, p_ColIndex, p_class, p_app, FieldsToExport, false);
        }

        /// <summary>
        /// Blocking public form; it takes the synchronous GetColumns path and waits for the result.
        /// </summary>
        public static bool SkipColumn(IDataReader p_dr, int p_ColIndex, MDBClass p_class, MDBApplication p_app, string[] FieldsToExport = null)
        {
            return SkipColumnAsync(p_dr, p_ColIndex, p_class, p_app, FieldsToExport, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Maps a reader column to the name to read and whether to drop it, depending on
        /// p_par.gestioneLookup. A true tocontinue tells the caller to leave the column out, and
        /// col_name is the name passed to GetOrdinal. Name matching on "_lookup" is case-sensitive
        /// here.
        /// </summary>
        public static GestioneLookup GestioneLookup(string p_col_name, QueryToFile_Par p_par, List<string> p_columns_name)
        {
            var res = new GestioneLookup();
            res.tocontinue = false;

            switch (p_par.gestioneLookup)
            {
                // Remove mode drops every name that contains "_lookup" and keeps the base columns
                // unchanged.
                case EnumGestioneLookup.remove:
                    if (p_col_name.Contains("_lookup"))
                    {
                        res.tocontinue = true;
                    }
                    break;
                // Lookup mode also drops "_lookup" columns, but redirects a base column to its
                // sibling when the reader has one. With reader columns [comune, comune_lookup],
                // "comune" yields "comune_lookup" and "comune_lookup" is dropped, so one column
                // holds the description.
                case EnumGestioneLookup.lookup:
                    if (p_col_name.Contains("_lookup"))
                    {
                        res.tocontinue = true;
                    }
                    else if (p_columns_name.Contains(p_col_name + "_lookup"))
                    {
                        p_col_name = p_col_name + "_lookup";
                    }
                    break;
                // Any other mode leaves the name unchanged and drops nothing.
                default:
                    break;
            }

            res.col_name = p_col_name;

            return res;
        }
    }
}
