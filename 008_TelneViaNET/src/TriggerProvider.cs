/*
 * Loads every trigger rule together with its related data in one pass. The rules, all event-type
 * rows, all value-change and expiry rows and the email templates are each read in full, then
 * matched to each rule in memory by rule id. Init and the public InitAsync share one routine,
 * where the flag picks blocking or awaited database calls. The result is stored in Regole, which
 * is replaced on each call.
 */
using TelneVia.DBClasses.trigger;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.Email;
using TelneVia.Trigger.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia.Trigger
{
    public class TriggerProvider
    {
        internal MDBApplication App { get; }
        /// <summary>
        /// Stays null until one of the init methods has run.
        /// </summary>
        internal List<TriggerRegoleExtendedApiModel> Regole { get; set; }

        public TriggerProvider(MDBApplication app)
        {
            App = app;
        }

        internal async Task InitAsync(bool sync)
        {
            var l_tipiEventi = new MDB_DBClassList<trigger_eventi>(App);
            var l_cambiValore = new MDB_DBClassList<trigger_regole_cambio_valore>(App);
            var l_scadenze = new MDB_DBClassList<trigger_regole_scadenza>(App);
            IEnumerable<TriggerRegoleModelliEmailApiModel> l_modelliEmail;

            if (sync)
            {
                Regole = TriggerRegoleUtils.GetRegole(App);
                l_tipiEventi.Load_FromDB();
                l_cambiValore.Load_FromDB();
                l_scadenze.Load_FromDB();
                l_modelliEmail = TriggerRegoleModelliEmailUtils.Get(App);
            }
            else
            {
                Regole = await TriggerRegoleUtils.GetRegoleAsync(App);
                await l_tipiEventi.Load_FromDBAsync();
                await l_cambiValore.Load_FromDBAsync();
                await l_scadenze.Load_FromDBAsync();
                l_modelliEmail = await TriggerRegoleModelliEmailUtils.GetAsync(App);
            }

            foreach (var regola in Regole)
            {
                var l_triggerRegoleUtils = new TriggerRegoleUtils(App, regola.id_tipo_regola);
                var l_oggettoRegola = default(object);

                // Only expiry and value-change rules look up a detail row. Other rule types, or a
                // rule with no matching row, pass null to GetDetail.
                switch ((EnumTipoRegola)regola.id_tipo_regola)
                {
                    case EnumTipoRegola.Scadenza:
                        l_oggettoRegola = l_scadenze.FirstOrDefault(p => p.id_regola == regola.id);
                        break;

                    case EnumTipoRegola.ModificaValore:
                        l_oggettoRegola = l_cambiValore.FirstOrDefault(p => p.id_regola == regola.id);
                        break;
                }

                if (sync)
                    regola.detail = l_triggerRegoleUtils.GetDetail(regola.id, l_oggettoRegola);
                else
                    regola.detail = await l_triggerRegoleUtils.GetDetailAsync(regola.id, l_oggettoRegola);

                // A rule with no event rows gets an empty list, and a rule with no template gets a
                // null modello_email.
                regola.id_tipi_eventi = l_tipiEventi.Where(p => p.id_regola == regola.id).Select(p => p.id_tipo_evento).ToList();
                regola.modello_email = l_modelliEmail.FirstOrDefault(p => p.id_trigger_regola == regola.id);
            }
        }

        public Task InitAsync()
            => InitAsync(false);
       
        /// <summary>
        /// With sync set to true, no await inside InitAsync is reached, so the returned task is
        /// already complete. GetResult then just returns, or rethrows any exception.
        /// </summary>
        internal void Init()
            => InitAsync(true)
            .GetAwaiter()
            .GetResult();
    }
}
