/*
 * Copies every row of one table, or of a caller-supplied query, from a source application's
 * database into a table on a destination one. The source row count sets how many fixed-size pages
 * are read, and each page is fetched with a skip/take clause over an ordered query. Each row
 * becomes an EVTAFENMap and then one literal INSERT statement. The statements are kept in memory
 * until every page has been read. Only then is the destination table optionally emptied and the
 * statements run as one bulk command.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace TelneVia
{
    using System;
    using System.Threading.Tasks;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Dapper;

    public static class DbDataMigrationUtils
    {
        public static async Task MigrateTableAsync(DbProviderModels.MigrateTable_Par p_par)
        {
            // A zero chunk size becomes 1000; the default is written back into p_par, so the
            // caller sees it afterwards.
            if (p_par.chunkSize == 0)
            {
                p_par.chunkSize = 1000;
            }

            // Each missing schema falls back to the default schema of its own side's database.
            if(!p_par.schemaFrom.HasValue())
            {
                p_par.schemaFrom = p_par.appSource.db.DefaultSchema;
            }
            
            if(!p_par.schemaTo.HasValue())
            {
                p_par.schemaTo = p_par.appDest.db.DefaultSchema;
            }

            string l_sqlFrom = p_par.fromSQL == null ? $"select * from {p_par.appSource.Vn(p_par.schemaFrom)}.{p_par.appSource.Vn(p_par.table)}" : p_par.fromSQL;
            // The count wraps the query as a subquery aliased q. It runs before an ORDER BY is
            // appended, so no ordering clause ends up inside the subquery.
            int l_numRows = await p_par.appSource.db.GetDataSingleAsync<int>($"select count(1) from ({l_sqlFrom})q");
            // Ceiling division: with 2500 rows and chunkSize 1000, 2500/1000 = 2, the remainder of
            // 500 adds one part, giving 3 pages at offsets 0, 1000 and 2000.
            int l_parts = l_numRows/p_par.chunkSize;
            if (l_numRows%p_par.chunkSize!=0)
            {
                l_parts += 1;
            }

            // Offset paging needs a fixed order, so queries without the text "order by" anywhere,
            // in any case, are ordered by their first column.
            if (l_sqlFrom.IndexOf("order by", StringComparison.OrdinalIgnoreCase) < 0)
            {
                l_sqlFrom = $"{l_sqlFrom} order by 1";
            }
            
            List<string> l_insertSql = new List<string>();
            
            // we are going to process per chunk
            for (int i = 0; i < l_parts; i++)
            {
                string l_sql = $"{l_sqlFrom} {p_par.appSource.db.GetSkipTakeClause(i * p_par.chunkSize, p_par.chunkSize)}";
                List<dynamic> l_rows = (await p_par.appSource.db.GetDataAsync<dynamic>(l_sql)).ToList();
                foreach (var l_obj in l_rows)
                {
                    // Dapper's dynamic rows can be read as IDictionary<string, object>, which
                    // gives the column names in the order the query returned them.
                    IDictionary<string, object> l_row = l_obj;
                    List<string> l_rowFieldNames = l_row.Keys.ToList();
                    EVTAFENMap l_map = new EVTAFENMap();
                    for (int j = 0; j < l_rowFieldNames.Count; j++)
                    {
                        // Geometry columns are detected by column name alone and tagged
                        // SqlGeometry. This makes them take the typed overload of Vv further down.
                        var l_isGeometry = EVTAFENUtilities.isGeometryColumnByName(l_rowFieldNames[j]);

                        EVTAFENMapSingle l_single = new EVTAFENMapSingle
                        {
                            Key = l_rowFieldNames[j],
                            Value = l_row.GetValueByName(l_rowFieldNames[j]),
                        };
                        
                        // as dapper is unboxing the shapefiles as byte arrays, we need to convert them back
                        if (l_isGeometry)
                        {
                            l_single.CustomDataType = EColumnDataType.SqlGeometry;

                            if (l_single.Value != null)
                            {
                                l_single.Value = l_single.Value.ToString();
                            }
                        }
                        l_map.Add(l_single);
                    }
                    
                    StringBuilder l_fieldNames = new StringBuilder();
                    StringBuilder l_fieldValues = new StringBuilder();
                    l_fieldNames.AppendFormat("INSERT INTO {0}.{1} (", p_par.appDest.Vn(p_par.schemaTo), p_par.appDest.Vn(p_par.table));
                    l_fieldValues.Append(") VALUES (");

                    foreach (EVTAFENMapSingle single in l_map)
                    {
                        // Null and DBNull fields are left out of both the column list and the
                        // values list, so the destination decides what those columns get.
                        if (single.Value != null && single.Value != DBNull.Value)
                        {
                            l_fieldNames.AppendFormat("{0},", p_par.appDest.Vn(single.Key));

                            if (!single.CustomDataType.HasValue)
                            {
                                l_fieldValues.AppendFormat("{0},", p_par.appDest.Vv(single.Value));
                            }
                            else
                            {
                                l_fieldValues.AppendFormat("{0},", p_par.appDest.Vv(single.Value, single.CustomDataType.Value));
                            }
                        }
                    }
                    // Both builders end with a comma after their last entry. Each loses one
                    // character before the values are appended inside the closing parenthesis.
                    l_fieldNames.Remove(l_fieldNames.Length - 1, 1); // remove the trailing comma
                    l_fieldNames.AppendFormat("{0})", l_fieldValues.Remove(l_fieldValues.Length - 1, 1)); // remove the trailing comma
                    string l_SQL = l_fieldNames.ToString();
                    l_insertSql.Add(l_SQL);
                }
            }
            
            // empty the destination table
            if (p_par.truncateDestTableBeforeInsert)
            {
                // The destination is cleared only after all source pages have been read and turned
                // into statements. A failure while reading therefore leaves it untouched.
                await p_par.appDest.db.ExecuteCommandAsync($"delete from {p_par.appDest.Vn(p_par.schemaTo)}.{p_par.appDest.Vn(p_par.table)}");
            }
            
            await p_par.appDest.db.ExecuteBulkCommandAsync(l_insertSql, 1000, null, false);
        }
    }
}
