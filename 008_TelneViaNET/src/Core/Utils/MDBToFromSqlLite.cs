using System.Collections.Generic;
using TelneVia.DbProviderModels;
using Dapper;
using Newtonsoft.Json;
using NLog;
using TelneVia.Models;
using TelneVia.Enums;
using TelneVia.Interfaces;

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
