/*
 * Keeps one in-memory key/value cache per application, identified by connection string and
 * application name, so that every EVTAFENApplication with the same pair shares the same
 * EVTAFENCacheProvider. GetCacheProvider first resolves a missing application name from the
 * configuration table, then finds or creates the matching provider inside a shared lock.
 * RemoveCacheProvider drops the matching provider so the next GetCacheProvider call starts with an
 * empty cache. The provider itself stores values as objects and checks the requested type when
 * they are read back.
 */
using TelneVia.DBClasses;
using TelneVia.DBClasses.security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia
{
    public static class EVTAFENCacheManager
    {
        /// <summary>
        /// Shared by every application in the process and created lazily by either method, so it is
        /// null until the first call.
        /// </summary>
        private static List<EVTAFENCacheProvider> Providers { get; set; }
        private static readonly object ProvidersLock = new object();
        public static EVTAFENCacheProvider GetCacheProvider(this EVTAFENApplication evtafenApplication)
        {

            // Only the lazy creation is locked here; the name lookup below runs outside the lock
            // because it reads from the database.
            lock (ProvidersLock)
            {
                if (Providers == null)
                {
                    Providers = new List<EVTAFENCacheProvider>();
                }
            }

            // The provider key includes the application name, so an empty name is replaced by the
            // configured value before the lookup, and the value is stored on the application for
            // later calls.
            if (string.IsNullOrEmpty(evtafenApplication.ApplicationName))
            {
                EVTAFENConfig l_appName = new EVTAFENConfig(evtafenApplication);
                l_appName.Load_FromDB(new Load_FromDB_Params
                {
                    Campi = "valore",
                    Filtro = $"LOWER(nome) = LOWER({evtafenApplication.Vv("ApplicationNameDefault")})"
                });

                // An empty or missing configuration value stops the call with an exception rather
                // than keying the provider under an empty name.
                if (string.IsNullOrEmpty(l_appName.valore))
                {
                    throw new Exception( "Nome dell'applicazione non configurato.");
                }
                else
                {
                    evtafenApplication.ApplicationName = l_appName.valore;
                }
            }

            EVTAFENCacheProvider l_prov;
            // The search and the add share one lock, so two threads asking for the same pair
            // cannot both add a provider.
            lock (ProvidersLock)
            {
                try
                {
                    // Both parts of the key compare case-insensitively, so "App" and "app" on the
                    // same connection string get the same provider.
                    l_prov = Providers
                        .Where(p => p != null)
                        .Where(p =>
                            (string.Equals(p.ConnectionString, evtafenApplication.ConnectionString, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(p.ApplicationName, evtafenApplication.ApplicationName, StringComparison.OrdinalIgnoreCase))
                            ).FirstOrDefault();
                }
                catch (Exception)
                {
                    string msg = JsonConvert.SerializeObject(Providers);
                    throw new Exception($"Impossibile recuperare il provider della cache (Providers: {(evtafenApplication == null ? "null" : $"{evtafenApplication.ApplicationName}({evtafenApplication.ConnectionString})")}, EvtafenApp: {msg})");
                }

                if (l_prov == null)
                {
                    l_prov = new EVTAFENCacheProvider(evtafenApplication);
                    Providers.Add(l_prov);
                }
            }


            return l_prov;
        }

        public static void RemoveCacheProvider(this EVTAFENApplication evtafenApplication)
        {

            lock (ProvidersLock)
            {
                if (Providers == null)
                {
                    Providers = new List<EVTAFENCacheProvider>();
                }

                // The list is rebuilt rather than edited in place, which also drops any null
                // entries, and the new list replaces the old one under the lock.
                Providers = Providers
                        .Where(p => p != null)
                        .Where(p =>
                            !(string.Equals(p.ConnectionString, evtafenApplication.ConnectionString, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(p.ApplicationName, evtafenApplication.ApplicationName, StringComparison.OrdinalIgnoreCase))
                        )
                        .ToList();
            }
        }
    }

    public class EVTAFENCacheProvider
    {
        private Dictionary<string, Object> Values { get; set; }
        internal string ConnectionString { get; set; }
        internal string ApplicationName { get; set; }

        public EVTAFENCacheProvider(EVTAFENApplication evtafenApplication)
        {
            ConnectionString = evtafenApplication.ConnectionString;
            ApplicationName = evtafenApplication.ApplicationName;
            Values = new Dictionary<string, Object>();
        }

        /// <summary>
        /// Adds the key or overwrites the value already stored under it.
        /// </summary>
        public void SetValue(string p_name, Object p_value)
        {
            if (Values.ContainsKey(p_name))
            {
                Values[p_name] = p_value;
            }
            else
            {
                Values.Add(p_name, p_value);
            }
        }

        /// <summary>
        /// A missing key returns default(T), for example 0 for int. A stored null also fails the
        /// type check and throws.
        /// </summary>
        public T GetValue<T>(string p_name)
        {
            if (Values.ContainsKey(p_name))
            {
                if (Values[p_name] is T)
                {
                    return (T)Values[p_name];
                }
                else
                {
                    throw new Exception("EVTAFENCacheProvider.GetValue --> Tipo di dato specificato non valido");
                }
            }

            return default;
        }

        public void RemoveValue(string p_name)
        {
            if (Values.ContainsKey(p_name))
            {
                Values.Remove(p_name);
            }
        }

        /// <summary>
        /// Returns the provider's own dictionary, not a copy, so changes made by the caller change
        /// the cache.
        /// </summary>
        public Dictionary<string, Object> GetAllValues()
        {
            return Values;
        }
    }
}
