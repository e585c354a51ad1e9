/*
 * Reads the API path list from the application cache under "ApiPaths" and loads it from the
 * database only when the cache yields null, storing the loaded list for later calls.
 */
using FastMember;
using TelneVia.DBClasses.security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia
{
    public static class EVTAFENCacheUtils
    {
        public async static Task<IEnumerable<EVTAFEN_Api_Paths>> GetAndCache_ApiPathsAsync(EVTAFENApplication p_app)
        {
            IEnumerable<EVTAFEN_Api_Paths> l_paths = p_app.GetCacheValue<IEnumerable<EVTAFEN_Api_Paths>>("ApiPaths");
            if (l_paths == null)
            {
                var l_dbPaths = new MDB_DBClassList<EVTAFEN_Api_Paths>(p_app);
                await l_dbPaths.Load_FromDBAsync();
                l_paths = l_dbPaths.ToList();
                // The loaded list is stored under the same key that is read above.
                p_app.SetCacheValue("ApiPaths", l_dbPaths);
            }
            return l_paths;
        }
    }
}
