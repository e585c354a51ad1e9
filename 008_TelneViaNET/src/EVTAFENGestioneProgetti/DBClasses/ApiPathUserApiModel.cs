/*
 * Extends the API path model with the id of a user.
 */
using TelneVia.DBClasses.security;
using TelneVia.DbProviderModels;

namespace DbProviderModels.Security
{
    public class ApiPathUserApiModel : EVTAFEN_Api_Paths
    {
        public int userid { get; set; }   
    }
}
