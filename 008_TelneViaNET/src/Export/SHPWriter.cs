/*
 * Exports a query result as a zipped shapefile. run gets the expected row count, opens the
 * connection unless a transaction is active, and builds one DBF field descriptor per exported
 * column in dbfCols, truncating names to 10 characters. It then calls WriteRow for each row.
 * WriteRow builds the attributes, parses WKT or hex WKB, reprojects from tableSrid to targetSrid,
 * and on the first geometry creates the .shp and .dbf writers that later rows reuse. Afterwards
 * run closes the writers, writes an empty shapefile if none was created, adds a .prj, zips the
 * four files into filePath and deletes the loose copies.
 */
using NetTopologySuite;
using System;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Timers;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using TelneVia.DbProviderModels;
using static TelneVia.MDBUtilities;

namespace TelneVia.Export
{
    /// <summary>
    /// Classe per scrivere uno shapefile 
    /// </summary>
    public class SHPWriter
    {
        private NetTopologySuite.IO.ShapefileWriter shpWriter;
        private NetTopologySuite.IO.DbaseFileWriter dbfWriter;
        private Dictionary<string, DbaseFieldDescriptor> dbfCols;
        private int totalCount;
        private string tableSrid;
        private string targetSrid;

        #region public

        /// <summary>
        /// Esegue l'export della query in uno shapefile compresso
        /// </summary>
        public async Task<int> run(QueryToFile_Par p_par, bool p_sync)
        {
            // Progress is reported every 10 percent, or every 5 percent when more than 100000 rows
            // are expected.
            var l_percentuale_avanzamento = 10;
            var l_count_avanzamento = 0;
            var l_count = 0;
            var l_chunkCount = 0;
            var l_perc = 0;
            var l_lastPerc = 0;
            var l_geometryColumnIndex = -1;

            var commandTimeout = p_par.mdbApplication.db.CommandTimeout;
            // A caller-supplied count avoids the extra query. Otherwise the query is wrapped in a
            // count with its sort clause removed as text. For example, "select * from t order by
            // name" with sortExpression "name" becomes "select count(1) from (select * from t )q".
            totalCount = p_par.totalCount != null ? totalCount = (Int32)p_par.totalCount :
                p_sync
                ? EVTAFENUtilities.ToInt(p_par.mdbApplication.db.ExecuteScalar(string.Format("select count(1) from ({0})q", p_par.query).Replace("order by " + p_par.sortExpression, "")))
                : EVTAFENUtilities.ToInt(await p_par.mdbApplication.db.ExecuteScalarAsync(string.Format("select count(1) from ({0})q", p_par.query).Replace("order by " + p_par.sortExpression, "")));
            if (totalCount > 100000)
            {
                l_percentuale_avanzamento = 5;
            }
            var percentage_chunk = totalCount / l_percentuale_avanzamento;
            // With no table SRID the application's SRID is used. With no requested SRID the target
            // equals the table SRID, and WriteRow then skips reprojection.
            tableSrid = string.IsNullOrEmpty(p_par.tableSrid) ? p_par.mdbApplication.SRID : p_par.tableSrid;
            targetSrid = string.IsNullOrEmpty(p_par.srid) ? tableSrid : p_par.srid;

            // Date and time formats only matter for datetime columns that have metadata but no
            // OutputFormat of their own.
            if (!p_par.DateFormat.HasValue())
            {
                p_par.DateFormat = "dd/MM/yyyy";
            }
            if (!p_par.TimeFormat.HasValue())
            {
                p_par.TimeFormat = "HH:mm:ss";
            }

            // The connection is opened only outside a transaction, and the finally block closes it
            // under the matching check.
            if (!p_par.mdbApplication.db.TransactionActive)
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

            try
            {
                // Loads the class's column metadata before reading. The loops below and WriteRow
                // look up columns in it by name.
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

                List<String> orderCols = new List<String>();

                DbDataReader dr;

                if (p_sync)
                {
                    dr = p_par.mdbApplication.db.ExecuteSelect(p_par.query);
                }
                else
                {
                    dr = await p_par.mdbApplication.db.ExecuteSelectAsync(p_par.query);
                }

                // The full list of reader column names is what the lookup handling below and in
                // WriteRow resolves names against.
                var l_columns_name = Enumerable.Range(0, dr.FieldCount).Select(dr.GetName).ToList();

                dbfCols = new Dictionary<string, DbaseFieldDescriptor>();
                for (int i = 0; i <= dr.FieldCount - 1; i++)
                {
                    var columnName = dr.GetName(i);

                    // The geometry column is found by name and kept out of the DBF fields. If
                    // several names match, the last one wins.
                    if (EVTAFENUtilities.isGeometryColumnByName(columnName))
                    {
                        l_geometryColumnIndex = i;
                        continue;
                    }

                    if (EVTAFENExportUtils.SkipColumn(dr, i, p_par.mdbClass, p_par.mdbApplication))
                    {
                        continue;
                    }

                    //gestione lookup value
                    var l_lkp = EVTAFENExportUtils.GestioneLookup(columnName, p_par, l_columns_name);

                    // The lookup may rename the column or tell the loop to drop it. WriteRow
                    // repeats the same call for every row, so both places resolve to the same key
                    // in dbfCols.
                    columnName = l_lkp.col_name;
                    if (l_lkp.tocontinue)
                    {
                        continue;
                    }

                    // DBF field names hold at most 10 characters, and a clash gets a growing
                    // numeric suffix. For example, "description" becomes "descriptio". A second
                    // such name becomes "descripti1", and a third becomes "descripti2".
                    var columnNameDbf = columnName.Substring(0, Math.Min(columnName.Length, 10));
                    var j = 1;
                    while (dbfCols.Values.Where(c => c.Name == columnNameDbf).Count() > 0)
                    {
                        var seq = j.ToString();
                        columnNameDbf = columnNameDbf.Substring(0, Math.Min(columnNameDbf.Length, 10 - seq.Length)) + seq;
                        j++;
                    }

                    var dbfCol = new DbaseFieldDescriptor();
                    dbfCol.Name = columnNameDbf;

                    // With metadata the type is fixed here. Otherwise DbaseType stays 0 and
                    // WriteRow guesses it from the first row's value.
                    if (p_par.mdbClass != null)
                    {
                        var evtafenCol = p_par.mdbClass.GetColumns()[columnName];
                        if (evtafenCol != null)
                        {
                            setDbfColType(dbfCol, evtafenCol);
                        }
                    }
                    // When two source columns resolve to the same name, only the first descriptor
                    // is kept.
                    if (!dbfCols.ContainsKey(columnName))
                    {
                        dbfCols.Add(columnName, dbfCol);
                    }
                }

                int l_rowindex = 1;
                var features = new List<Feature>();
                // Each iteration hands WriteRow a snapshot of the counters and copies back only
                // the progress values it returns.
                while (p_sync ? dr.Read() : await dr.ReadAsync())
                {
                    l_count++;
                    l_rowindex++;
                    l_chunkCount++;
                    l_count_avanzamento++;

                    //catena di scrittura
                    var retData = WriteRow(new WriteRowShpParams
                    {
                        count = l_count,
                        rowindex = l_rowindex,
                        chunkCount = l_chunkCount,
                        count_avanzamento = l_count_avanzamento,
                        dr = dr,
                        columns_name = l_columns_name,
                        par = p_par,
                        geometryColumnIndex = l_geometryColumnIndex,
                        percentuale_avanzamento = l_percentuale_avanzamento,
                        perc = l_perc,
                        lastPerc = l_lastPerc
                    }
                    );
                    l_perc = retData.perc;
                    l_lastPerc = retData.lastPerc;
                    l_chunkCount = retData.chunkCount;

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Disposing the shapefile writer and closing the DBF writer finishes both files
                // before they are zipped below.
                if (!p_par.mdbApplication.DbProvider.TransactionActive)
                {
                    p_par.mdbApplication.DbProvider.Connection.Close();
                }
                if (this.shpWriter != null)
                {
                    this.shpWriter.Dispose();
                }

                if (this.dbfWriter != null)
                {
                    this.dbfWriter.Close();
                }
            }

            // No row carried a geometry, which includes an empty result. An empty NullShape
            // shapefile and a DBF holding only the header and zero records are written, so the zip
            // step still finds every file. The paths are derived the same way as in WriteRow.
            if (this.shpWriter == null)
            {
                var emptyShpPath = p_par.filePath.Substring(0, p_par.filePath.Length - 4);
                var emptyShpWriter = new ShapefileWriter(emptyShpPath, ShapeGeometryType.NullShape);
                this.dbfWriter = new DbaseFileWriter(emptyShpPath.Substring(0, emptyShpPath.Length - 4) + ".dbf");
                this.dbfWriter.Write(ShapefileDataWriter.GetHeader(this.dbfCols.Values.ToArray(), 0));
                this.dbfWriter.Close();
                emptyShpWriter.Dispose();
            }

            // Must match the files written above and the .prj written just below; a missing file
            // makes CreateEntryFromFile throw.
            string[] exts = { "dbf", "shp", "shx", "prj" };
            var path = Path.GetDirectoryName(p_par.filePath);
            // Strips a double extension of 8 characters. For example, "out/roads.shp.zip" gives
            // "out/roads".
            var fileNoExt = p_par.filePath.Substring(0, p_par.filePath.Length - 8);
            var prjPath = fileNoExt + ".prj";
            // The .prj describes targetSrid, because the coordinates have been reprojected into it
            // by this point.
            var srid = PROJ4_Defs.getPrjBySRID(this.targetSrid);
            File.WriteAllText(prjPath, srid.esriWkt);
            // Entries are named by file name only, so the archive holds the four files side by
            // side with no folders.
            using (ZipArchive archive = System.IO.Compression.ZipFile.Open(p_par.filePath, ZipArchiveMode.Create))
            {
                foreach (var ext in exts)
                {
                    var fileExt = fileNoExt + "." + ext;
                    archive.CreateEntryFromFile(Path.Combine(path, fileExt), Path.GetFileName(fileExt));
                }
            }
            // The loose files are removed after zipping, so only the archive at filePath remains.
            foreach (var ext in exts)
            {
                File.Delete(fileNoExt + "." + ext);
            }
            // Counts every row read, including rows whose geometry was empty and so produced no
            // shape.
            return l_count;
        }
        #endregion

        #region private

        /// <summary>
        /// Holds one row's inputs and the loop counters. WriteRow only reads it and returns changed
        /// progress values through WriteRowShpRet.
        /// </summary>
        private class WriteRowShpParams
        {
            //L’errore nasce dalla concatenazione di tu metodi, quindi serve una struttura che porti con sè i parametri necessari. 
            //Quindi si passano tutti i parametri necessari in un’unica istanza. Un oggetto. 
            //Perciò meglio usare una classe.
            public int count { get; set; }
            public int rowindex { get; set; }
            public int chunkCount { get; set; }
            public int count_avanzamento { get; set; }
            public DbDataReader dr { get; set; }
            public List<string> columns_name { get; set; }
            public QueryToFile_Par par { get; set; }
            public int geometryColumnIndex { get; set; }
            /// <summary>
            /// The progress step in percent, either 10 or 5.
            /// </summary>
            public int percentuale_avanzamento { get; set; }
            /// <summary>
            /// The last computed percentage, which is recomputed for each row while a progress
            /// handler is set.
            /// </summary>
            public int perc { get; set; }
            /// <summary>
            /// The last percentage actually reported. A step is reported only once even when
            /// several rows round to it.
            /// </summary>
            public int lastPerc { get; set; }
        }

        /// <summary>
        /// The progress state run copies back into its locals before the next row.
        /// </summary>
        private class WriteRowShpRet
        {
            public int perc { get; set; }
            public int lastPerc { get; set; }
            public int chunkCount { get; set; }
        }

        /// <summary>
        /// Writes a row.
        /// </summary>
        private WriteRowShpRet WriteRow(WriteRowShpParams p_par)
        {
            double doubleval;
            int intVal;

            DateTime dt;
            // Keyed by the truncated DBF field name, which is also the name looked up when record
            // values are gathered below.
            AttributesTable attributes = new AttributesTable();
            String the_geom = null;

            for (int i = 0; i <= p_par.dr.FieldCount - 1; i++)
            {
                // The raw geometry value is kept as text for the WKT/WKB parsing after the loop.
                if (i == p_par.geometryColumnIndex)
                {
                    the_geom = p_par.dr[i].ToString();
                    continue;
                }

                // Uses the same skip rule as run's column loop, so only columns that have a
                // descriptor in dbfCols get this far.
                if (EVTAFENExportUtils.SkipColumn(p_par.dr, i, p_par.par.mdbClass, p_par.par.mdbApplication))
                {
                    continue;
                }

                var l_columnName = p_par.dr.GetName(i);

                //sostituzione dei nomi colonna
                var l_lkp = EVTAFENExportUtils.GestioneLookup(l_columnName, p_par.par, p_par.columns_name);

                l_columnName = l_lkp.col_name;
                if (l_lkp.tocontinue)
                {
                    continue;
                }

                // questa è la variabile che contiene descrizione e tipo colonna Shape
                var dbfCol = dbfCols[l_columnName];
                var dbfColName = dbfCol.Name;
                // Two source columns resolving to the same DBF field share one value, and the
                // first one read wins.
                if (attributes.Where(kv => kv.Key == dbfColName).Count() > 0)
                {
                    continue;
                }

                // The descriptor is shared through dbfCols, so the first row decides the type for
                // all rows. For example, an Int32 42 gives 'N' with length 10, and a DBNull gives
                // 'C' with length 254.
                if (dbfCol.DbaseType == 0)
                {
                    dbfCol.DbaseType = guessDbfType(p_par.dr[i]);
                    setDbfColProps(dbfCol);
                }

                EVTAFENColumn evtafenCol = null;
                if (p_par.par.mdbClass != null)
                {
                    // Metadata for this column, used only for date formatting below.
                    evtafenCol = p_par.par.mdbClass.GetColumns()[l_columnName];
                }

                // Datetime values are recognised by runtime type name, so any type whose name
                // contains "datetime" qualifies. The value must also parse back from its own text.
                if (p_par.dr[i].GetType().Name.ToLower().Contains("datetime") && DateTime.TryParse(p_par.dr[i].ToString(), out dt))
                {

                    // Only columns listed as UTC, and only when local conversion is requested, are
                    // treated as UTC and shifted to local time. Values already of UTC kind are
                    // left as they are.
                    if (p_par.par.convertDateToLocal &&
                        p_par.par.columnsUTC != null &&
                        p_par.par.columnsUTC.Any(p => String.Equals(p.FieldName, l_columnName, StringComparison.OrdinalIgnoreCase)) &&
                        dt.Kind != DateTimeKind.Utc)
                    {
                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                        dt = dt.ToLocalTime();
                    }

                    if (evtafenCol != null)
                    {
                        // A column's own OutputFormat takes precedence. Otherwise Date and Time
                        // columns use their own format, and any other type joins both formats with
                        // a space, for example "dd/MM/yyyy HH:mm:ss".
                        if (!string.IsNullOrEmpty(evtafenCol.OutputFormat))
                        {
                            attributes.Add(dbfColName, dt.ToString(evtafenCol.OutputFormat));
                        }
                        else
                        {
                            switch (evtafenCol.DataType)
                            {
                                case EColumnDataType.Date:
                                    attributes.Add(dbfColName, dt.ToString(p_par.par.DateFormat));
                                    break;
                                case EColumnDataType.Time:
                                    attributes.Add(dbfColName, dt.ToString(p_par.par.TimeFormat));
                                    break;
                                default:
                                    attributes.Add(dbfColName, dt.ToString(p_par.par.DateFormat + " " + p_par.par.TimeFormat));
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Without metadata the value is stored as the text of its OLE Automation
                        // day number, with the time of day as the fraction.
                        attributes.Add(dbfColName, dt.ToOADate().ToString());
                    }
                }
                else
                if (p_par.dr[i].GetType().Name.ToLower().ContainsAny(new string[] { "int16", "int32", "int64" }) && Int32.TryParse(p_par.dr[i].ToString(), out intVal))
                {
                    attributes.Add(dbfColName, intVal);
                }
                else
                if (p_par.dr[i].GetType().Name.ToLower().ContainsAny(new string[] { "float", "decimal", "double" }) &&
                        Double.TryParse(p_par.dr[i].ToString(), out doubleval))
                {
                    attributes.Add(dbfColName, doubleval);
                }
                else
                {
                    // Anything else is stored as text capped at 254 characters, the length given
                    // to 'C' fields. DBNull becomes an empty string.
                    var valore = p_par.dr[i].ToString();
                    attributes.Add(dbfColName, valore.Substring(0, Math.Min(valore.Length, 254)));
                }
            }
            // A row with an empty geometry gets neither a shape nor a DBF record, which keeps the
            // .shp and .dbf record counts aligned.
            if (!string.IsNullOrEmpty(the_geom))
            {
                // The factory tags geometries with targetSrid even before the coordinates are
                // reprojected below.
                var factory = new NtsGeometryServices(new PrecisionModel(), int.Parse(targetSrid));
                Geometry geom;
                // Text containing "(" is read as WKT, for example "POINT(1 2)". Anything else is
                // treated as hexadecimal WKB.
                if (the_geom.Contains("("))
                {
                    WKTReader reader = new WKTReader(factory);
                    geom = reader.Read(the_geom);
                }
                else
                {
                    WKBReader reader = new WKBReader(factory);
                    byte[] bytes = WKBReader.HexToBytes(the_geom);
                    geom = reader.Read(bytes);
                }

                // SRIDs are compared as strings, and a new filter is created for each reprojected
                // row.
                if (tableSrid != targetSrid)
                {
                    var trans = new CoordinateTransformationFilter(tableSrid, targetSrid);
                    geom.Apply(trans);
                }

                // The writers are created lazily on the first geometry, and the shape type is
                // fixed from that geometry. For example, filePath "out/roads.shp.zip" gives
                // "out/roads.shp" for the shape writer and "out/roads.dbf" for the DBF.
                if (shpWriter == null)
                {
                    var path = p_par.par.filePath;
                    var dirPath = path.Substring(0, path.Length - 4);
                    var fileName = dirPath.Substring(0, dirPath.Length - 4);
                    var dbfPath = fileName + ".dbf";
                    shpWriter = new ShapefileWriter(dirPath, Shapefile.GetShapeType(geom));
                    dbfWriter = new DbaseFileWriter(dbfPath);
                    // Every column's type is set by now, because the loop above guessed any
                    // missing types from this same row. The header declares totalCount records.
                    var dbfHeader = ShapefileDataWriter.GetHeader(this.dbfCols.Values.ToArray(), this.totalCount);
                    dbfWriter.Write(dbfHeader);
                }

                shpWriter.Write(geom);

                // Values follow the enumeration order of dbfCols, which is the same order the
                // header was built from, so each value lands in its field.
                var attrValues = new ArrayList();
                foreach (var col in dbfCols)
                {
                    attrValues.Add(attributes[col.Value.Name]);
                }
                dbfWriter.Write(attrValues);
            }

            var wcrr = new WriteRowShpRet
            {
                perc = p_par.perc,
                lastPerc = p_par.lastPerc,
                chunkCount = p_par.chunkCount
            };

            // The percentage uses integer division and is reported when it changes and falls on a
            // step. For example, with 200 rows and a 10 percent step, row 20 reports 10 with
            // chunkCount 20 and resets the chunk. Row 21 computes 10 again and reports nothing.
            if (p_par.par.progressHandler != null)
            {
                wcrr.perc = p_par.count * 100 / totalCount;
                if (wcrr.perc != p_par.lastPerc && wcrr.perc % p_par.percentuale_avanzamento == 0)
                {
                    wcrr.lastPerc = wcrr.perc;
                    p_par.par.progressHandler(wcrr.perc, p_par.chunkCount);
                    wcrr.chunkCount = 0;
                }
            }
            return wcrr;
        }

        /// <summary>
        /// Classifies a value by its runtime type name. Integer types whose text fits Int32 give
        /// 'N', float, decimal or double names give 'F', Boolean gives 'L', and anything else,
        /// DBNull included, gives 'C'. A null v throws.
        /// </summary>
        private static char guessDbfType(object v)
        {
            double doubleval;
            int intVal;
            if (v.GetType().Name.ToLower().ContainsAny(new string[] { "int16", "int32", "int64" }) && Int32.TryParse(v.ToString(), out intVal))
            {
                return 'N';
            }
            else
            if (v.GetType().Name.ToLower().ContainsAny(new string[] { "float", "decimal", "double" }) &&
                    Double.TryParse(v.ToString(), out doubleval))
            {
                return 'F';
            }
            else
            {
                if (v.GetType().Name == "Boolean")
                {
                    return 'L';
                }
                else
                {
                    return 'C';
                }
            }

        }

        /// <summary>
        /// Only Float, Int and Boolean get dedicated DBF types. Dates and every other type become
        /// 'C', which fits WriteRow storing dates as formatted text.
        /// </summary>
        private static void setDbfColType(DbaseFieldDescriptor dbfCol, EVTAFENColumn evtafenCol)
        {
            switch (evtafenCol.DataType)
            {
                case EColumnDataType.Float:
                    dbfCol.DbaseType = 'F';
                    break;
                case EColumnDataType.Int:
                    dbfCol.DbaseType = 'N';
                    break;
                case EColumnDataType.Boolean:
                    dbfCol.DbaseType = 'L';
                    break;
                default:
                    dbfCol.DbaseType = 'C';
                    break;
            }
            setDbfColProps(dbfCol);
        }

        /// <summary>
        /// 'F' gets 18 characters with 8 decimals, and 'C' gets 254, matching the truncation in
        /// WriteRow. A type not listed here keeps its existing length and decimal count.
        /// </summary>
        private static void setDbfColProps(DbaseFieldDescriptor dbfCol)
        {
            switch (dbfCol.DbaseType)
            {
                case 'L':
                    dbfCol.Length = 1;
                    dbfCol.DecimalCount = 0;
                    break;
                case 'D':
                    dbfCol.Length = 8;
                    dbfCol.DecimalCount = 0;
                    break;
                case 'F':
                    dbfCol.Length = 18;
                    dbfCol.DecimalCount = 8;
                    break;
                case 'N':
                    dbfCol.Length = 10;
                    dbfCol.DecimalCount = 0;
                    break;
                case 'C':
                    dbfCol.Length = 254;
                    dbfCol.DecimalCount = 0;
                    break;
            }
        }
        #endregion
    }
}
