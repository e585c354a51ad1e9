/*
 * Keeps one process-wide configuration provider for each pair of connection string and application
 * name, compared ignoring case, and hands it out as an extension method on EVTAFENApplication. All
 * lookups and creations run under a single lock, including any database loading they trigger.
 * RefreshProvider reloads the configurations of the provider for the given application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TelneVia
{
    using TelneVia.DBClasses;

    public static class EVTAFENConfigManager
    {
        private static List<EVTAFENConfigProvider> Providers { get; set; }

        private static readonly object ProvidersLock = new object();

        public static EVTAFENConfigProvider GetConfigProvider(this EVTAFENApplication evtafenApplication)
        {
            lock (ProvidersLock)
            {
            if (Providers == null)
                Providers = new List<EVTAFENConfigProvider>();

            // An application without a name takes it from the config row whose nome equals
            // ApplicationNameDefault, ignoring case. An empty valore stops the call with an
            // exception.
            if (string.IsNullOrEmpty(evtafenApplication.ApplicationName))
            {
                EVTAFENConfig AppNameConfig = new EVTAFENConfig(evtafenApplication);
                AppNameConfig.Load_FromDB(new Load_FromDB_Params { Campi = "valore", Filtro = string.Format("LOWER(nome) = LOWER({0})", evtafenApplication.Vv("ApplicationNameDefault")) });
                if (string.IsNullOrEmpty(AppNameConfig.valore))
                    throw new Exception("Nome dell'applicazione non configurato.");

                evtafenApplication.ApplicationName = AppNameConfig.valore;
            }
            
            EVTAFENConfigProvider configProvider = null;
			
            try
			{
                configProvider = Providers
                    .Where(p => p != null)
                    .FirstOrDefault(p => p.MdbApplication != null
                                        && string.Equals(p.MdbApplication.ConnectionString, evtafenApplication.ConnectionString, System.StringComparison.OrdinalIgnoreCase)
                                        && string.Equals(p.MdbApplication.ApplicationName, evtafenApplication.ApplicationName, System.StringComparison.OrdinalIgnoreCase)
                    );
            }
			catch (Exception)
			{
                // The error message includes the application name and the serialized provider
                // list.
                var jsonLastData = JsonConvert.SerializeObject(Providers);
				throw new Exception(string.Format("Impossibile recuperare il provider delle configurazioni (Providers: {0}, EvtafenApp: {1})", evtafenApplication == null ? "null" : evtafenApplication.ApplicationName, jsonLastData));
			}

            // A cached provider is rebound to the calling application, replacing the one that
            // created it.
            if (configProvider != null)
                configProvider.MdbApplication = evtafenApplication; // l'applicazione che l'ha creato puo' essere stata chiusa

            // A new provider is cached only after LoadConfigs returns, so a failed load leaves
            // nothing cached.
            if (configProvider == null)
            {
                configProvider = new EVTAFENConfigProvider(evtafenApplication);
                configProvider.LoadConfigs();

                if (configProvider != null)
                    Providers.Add(configProvider);
            }

            return configProvider;
            }
        }

        public static void RefreshProvider(this EVTAFENApplication evtafenApplication)
        {
            evtafenApplication.GetConfigProvider().LoadConfigs();
        }
    }
}
