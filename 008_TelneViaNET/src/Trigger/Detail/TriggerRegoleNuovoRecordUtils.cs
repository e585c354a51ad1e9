/*
 * Handles new-record trigger rules, which have no detail data of their own. The create, update and
 * delete methods and both detail getters do nothing or return an empty object. GetFiltroListaCampi
 * returns null. Process sends a notification email for each rule whose optional filter rule
 * accepts the new row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.TipiEventi;

namespace TelneVia.Trigger.Detail
{
    public class TriggerRegoleNuovoRecordUtils : IBaseTriggerRegoleDetailUtils
    {
        public Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            //non prevede creazione dettaglio
            return Task.CompletedTask;
        }

        public Task DeleteByRegolaAsync(MDBApplication app, int idRegola)
        {
            //non prevede creazione dettaglio
            return Task.CompletedTask;
        }

        public Task<object> GetDetailByRegolaAsync(MDBApplication app, int idRegola, object detailData)
        {
            //non prevede dettaglio
            return Task.FromResult(new object());
        }

        public object GetDetailByRegola(MDBApplication app, int idRegola, object detailData)
        {
            return new object();
        }

        public string? GetFiltroListaCampi(MDBApplication app)
        {
            return null;
        }

        /// <summary>
        /// colonna is ignored here. A rule that has id_regola_filtro is skipped when
        /// dataRow.CheckRegola rejects the row for that filter; a rule without one always fires.
        /// </summary>
        public void Process(MDBApplication app, MDBDataRow dataRow, List<TriggerRegoleExtendedApiModel> regole, string colonna)
        {
            foreach (TriggerRegoleExtendedApiModel regola in regole)
            {
                if (regola.id_regola_filtro.HasValue)
                {
                    if (!dataRow.CheckRegola(regola.id_regola_filtro.Value))
                    {
                        continue;
                    }
                }

                foreach (int idTipoEvento in regola.id_tipi_eventi)
                {
                    switch (idTipoEvento)
                    {
                        case (int)TipiEventiKey.TaskManager:
                            // The modification list is empty because a new record has no old
                            // values to compare. Any event type other than TaskManager throws and
                            // stops the remaining rules.
                            TriggerInvioEmailUtils.Send(app, regola, dataRow, new List<TriggerRegoleModifiedDataApIModel>());
                            break;
                        default:
                            throw new MDBEndUserException($"Tipo evento non implementato");
                    }
                }
            }
        }

        public Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            //non prevede dettaglio
            return Task.CompletedTask;
        }

        /// <summary>
        /// This rule kind takes no action on user events.
        /// </summary>
        public void ProcessUserEvent(MDBApplication app, Dictionary<string, string> val, List<TriggerRegoleExtendedApiModel> regole)
        {
        }
    }
}
