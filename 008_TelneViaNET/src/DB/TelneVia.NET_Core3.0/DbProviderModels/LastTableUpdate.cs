/*
 * Pairs a table name with a nullable last-update date.
 */
using System;

namespace TelneVia.DbProviderModels
{
    public class LastTableUpdate
    {
        public string TableName { get; set; }
        public DateTime? Date { get; set; }
    }
}
