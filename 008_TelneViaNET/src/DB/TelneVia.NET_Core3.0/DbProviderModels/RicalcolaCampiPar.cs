/*
 * Holds a table name, a record key and a list of column names, colonne.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class RicalcolaCampiPar
    {
        public List<string> colonne { get; set; }
        public string recordKey { get; set; }
        public string tableName { get; set; }
    }
}
