/*
 * Keeps one TriggerProvider for each connection string in a static list. A provider is built and
 * initialized the first time it is requested, then reused. Reload removes it and builds a new one.
 */
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.TipiEventi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia.Trigger
{
    public static class TriggerUtils
    {
        private static List<TriggerProvider> Providers { get; set; }

        internal static Task<TriggerProvider> GetProviderAsync(EVTAFENApplication app)
        {
            return GetProviderAsync(app, false);
        }

        internal static TriggerProvider GetProvider(EVTAFENApplication app)
        {
            return GetProviderAsync(app, true).GetAwaiter().GetResult();
        }

        private static async Task<TriggerProvider> GetProviderAsync(EVTAFENApplication app, bool sync)
        {
            if (Providers == null)
            {
                Providers = new List<TriggerProvider>();
            }
            // Matching is by connection string, so application instances that share a connection
            // also share one cached provider.
            var provider = Providers.FirstOrDefault(x => x.App.ConnectionString == app.ConnectionString);
            if (provider != null)
            {
                return provider;
            }
            provider = new TriggerProvider(app);
            if (sync)
            {
                provider.Init();
            }
            else
            {
                await provider.InitAsync();
            }
            // The provider is cached only after its initialization has finished.
            Providers.Add(provider);
            return provider;
        }

        public static async Task ReloadProviderAsync(EVTAFENApplication app)
        {
            if (Providers == null)
            {
                Providers = new List<TriggerProvider>();
            }
            // Removing the cached provider makes the next lookup build a new one from the
            // database.
            Providers.RemoveAll(x => x.App.ConnectionString == app.ConnectionString);
            await GetProviderAsync(app);
        }

        public static void ReloadProvider(EVTAFENApplication app)
        {
            if (Providers == null)
            {
                Providers = new List<TriggerProvider>();
            }
            Providers.RemoveAll(x => x.App.ConnectionString == app.ConnectionString);
            GetProvider(app);
        }
    }
}
