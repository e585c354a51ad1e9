/*
 * Carries the paging, filtering, sorting, field-selection and lookup settings of a data request,
 * and turns its sort list into a comma-separated sort expression. getSortExpression checks each
 * SortInfo selector through the application before it joins them.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{

    public class DataParams
    {
        public DataParams()
        {
            // Only lookups is created here; sortInfo, selectFields and the other lists stay null
            // unless set.
            lookups = new List<LookupTable>();
        }

        public string filter { get; set; }
        public List<object> filterParams { get; set; }
        public int skip { get; set; }
        public int take { get; set; }
        public List<SortInfo> sortInfo { get; set; }
        public string schema { get; set; }
        public List<string> selectFields { get; set; }
        public Dictionary<string, string> columnCaptions { get; set; }
        public List<LookupTable> lookups { get; set; }

        public object customParams { get; set; }

        public bool hasSort
        {
            get { return this.sortInfo != null && this.sortInfo.Count > 0; }
        }

        /// <summary>
        /// Ritorna i campi di ordinamento
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public string getSortExpression(EVTAFENApplication app)
        {
            // Returns null, not an empty string, when sortInfo is null or empty, so callers must
            // handle a missing sort.
            if (!hasSort)
                return null;
            var arr = new List<string>();
            foreach (var item in this.sortInfo)
            {
                app.CheckSQLInjection(item.selector);
                // After the SQL-injection check, any selector containing a space or a semicolon is
                // rejected with an end-user exception.
                if (item.selector.ContainsAny(" ", ";"))
                    throw new EVTAFENEndUserException("SortInfo selector non valido");
                // Each item becomes the selector passed through app.Vn, then a space, then desc or
                // nothing; for example, name descending and id ascending give Vn(name) desc,Vn(id)
                // followed by a trailing space.
                arr.Add(app.Vn(item.selector) + " " + (item.desc ? "desc" : ""));
            }
            return string.Join(",", arr);
        }
    }

    public class SortInfo
    {
        public string selector { get; set; }
        public bool desc { get; set; }
    }
}
