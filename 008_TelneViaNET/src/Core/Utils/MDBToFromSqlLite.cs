/*
 * Holds one table's settings as plain properties: source and destination names, key field list and
 * filter text.
 */
using System.Collections.Generic;
using TelneVia.DbProviderModels;
using Dapper;
using Newtonsoft.Json;
using NLog;

namespace TelneVia
{
public class MDBToSqlLite_Table
{
	public string TableName { get; set; }
	public string TableNameDestination { get; set; }
	public List<string> KeyFields { get; set; }
	public string Filter { get; set; }
}
}
