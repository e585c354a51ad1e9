/*
 * Adds a user id to the API path fields inherited from MDB_Api_Paths.
 */
using TelneVia.DBClasses.security;

namespace TelneVia.NET.VS140.DbProviderModels.Security
{
    public class ApiPathUserApiModel : MDB_Api_Paths
    {
        public int userid { get; set; }
    }
}
