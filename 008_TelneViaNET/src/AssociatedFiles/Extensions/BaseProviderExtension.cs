/*
 * Converts the listed date columns of result rows from UTC to local time in place and returns the
 * same list, which comes back untouched when no columns are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.Extensions
{
    /// <summary>
    /// MDBBaseProvider extension methods
    /// </summary>
    static class BaseProviderExtension
    {
        static internal List<Dictionary<string, Object>> ParseResult(this List<Dictionary<string, Object>> objs, List<MDBColumn> p_columnsUTC = null)
        {
            if (p_columnsUTC == null || !p_columnsUTC.Any())
            {
                return objs;
            }

            foreach (var row in objs)
            {
                foreach (var column in p_columnsUTC)
                {
                    if (row.ContainsKey(column.Name) && row[column.Name] != null)
                    {
                        DateTime dt = (DateTime)row[column.Name];
                        if (dt.Kind != DateTimeKind.Utc)
                        {
                            // Unspecified or Local values are relabeled UTC with unchanged ticks,
                            // so 10:00 Unspecified at UTC+1 becomes 11:00 local; a non-DateTime
                            // value in a listed column makes the cast above throw.
                            dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                        }
                        dt = dt.ToLocalTime();
                        row[column.Name] = dt;
                    }
                }
            }

            return objs;
        }
    }
}
