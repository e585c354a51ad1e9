/*
 * Query response that adds a total count, the returned data and a summary list to the outcome
 * fields of Common_Response.
 */
using System.Collections.Generic;

namespace TelneVia.DbProviderModels
{
    public class BaseQueryRespApiModel : Common_Response
    {
        public int Total { get; set; }
        public object Data { get; set; }
        public List<object> Summary { get; set; }
    }
}
