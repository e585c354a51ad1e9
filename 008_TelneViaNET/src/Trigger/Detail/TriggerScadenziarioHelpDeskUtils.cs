/*
 * Stores the detail records of help-desk expiry rules. CreateAsync and UpdateAsync copy the API
 * model onto a trigger_regole_scadenziario_help_desk record and save it. GetDetailByRegolaAsync
 * loads the record for a rule through an id_regola filter and maps every field back onto the API
 * model. The synchronous getter, delete, field filter and both process methods do nothing or
 * return empty values, so these rules act only as stored configuration here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.DBClasses.trigger;

namespace TelneVia.Trigger.Detail
{
    public class TriggerScadenziarioHelpDeskUtils : BaseTriggerRegoleDetailUtils<trigger_regole_scadenziario_help_desk, TriggerRegoleScadenziarioHelpDeskApiModel>
    {
        /// <summary>
        /// The save task is returned unawaited. The model is cast to the help-desk type, so any
        /// other model type throws.
        /// </summary>
        public override Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            TriggerRegoleScadenziarioHelpDeskApiModel t = (TriggerRegoleScadenziarioHelpDeskApiModel)GetModelClass(model);

            trigger_regole_scadenziario_help_desk regola = new trigger_regole_scadenziario_help_desk(app)
            {
                filtro = t.filtro,
                giorni_anticipo = t.giorni_anticipo,
                id_regola = idRegola,
                id_tipo_regola_scadenza = t.id_tipo_regola_scadenza,
                intervallo = t.intervallo,
                note = t.note,
                id_categoria = t.id_categoria,
                id_categoria_manutenzione = t.id_categoria_manutenzione,
                id_tipologia = t.id_tipologia,
                ordine = t.ordine,
            };

            return regola.Save_ToDBAsync();
        }

        /// <summary>
        /// Removing a rule deletes no help-desk detail here; the completed task returns at once.
        /// </summary>
        public Task DeleteByRegolaAsync(MDBApplication app, int idRegola)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only the async getter returns real data; this one returns a new empty object whatever
        /// the arguments.
        /// </summary>
        public object GetDetailByRegola(MDBApplication app, int idRegola, object detailData)
        {
            return new object();
        }

        /// <summary>
        /// The record is found by its id_regola rather than its own id. The result copies the id,
        /// so a later update can load the same row by that id.
        /// </summary>
        public async Task<object> GetDetailByRegolaAsync(MDBApplication app, int idRegola, object detailData)
        {
            trigger_regole_scadenziario_help_desk regola_scadenziario = new trigger_regole_scadenziario_help_desk(app);
            await regola_scadenziario.Load_FromDBAsync(new Load_FromDB_Params()
            {
                Filtro = $"id_regola={idRegola}"
            });

            return new TriggerRegoleScadenziarioHelpDeskApiModel() { filtro = regola_scadenziario.filtro, giorni_anticipo = regola_scadenziario.giorni_anticipo, id = regola_scadenziario.id, id_categoria = regola_scadenziario.id_categoria, id_categoria_manutenzione = regola_scadenziario.id_categoria_manutenzione, id_regola = regola_scadenziario.id_regola, id_tipologia = regola_scadenziario.id_tipologia, id_tipo_regola_scadenza = regola_scadenziario.id_tipo_regola_scadenza, intervallo = regola_scadenziario.intervallo, note = regola_scadenziario.note, ordine = regola_scadenziario.ordine };
        }

        /// <summary>
        /// A null filter leaves the offered field list unrestricted for this rule kind.
        /// </summary>
        public string? GetFiltroListaCampi(MDBApplication app)
        {
            return null;
        }

        /// <summary>
        /// Row changes and user events trigger no action for help-desk rules.
        /// </summary>
        public void Process(MDBApplication app, MDBDataRow dataRow, List<TriggerRegoleExtendedApiModel> regole, string colonna)
        {
        }

        public void ProcessUserEvent(MDBApplication app, Dictionary<string, string> val, List<TriggerRegoleExtendedApiModel> regole)
        {
        }

        /// <summary>
        /// The existing record is loaded by the model's id and every stored field is overwritten
        /// before saving.
        /// </summary>
        public override async Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            TriggerRegoleScadenziarioHelpDeskApiModel t = (TriggerRegoleScadenziarioHelpDeskApiModel)GetModelClass(model);
            trigger_regole_scadenziario_help_desk regola_scadenza = new trigger_regole_scadenziario_help_desk(app);
            await regola_scadenza.Load_FromDBAsync(t.id);
            regola_scadenza.id_regola = idRegola;
            regola_scadenza.filtro = t.filtro;
            regola_scadenza.giorni_anticipo = t.giorni_anticipo;
            regola_scadenza.id_categoria = t.id_categoria;
            regola_scadenza.id_categoria_manutenzione = t.id_categoria_manutenzione;
            regola_scadenza.id_regola = t.id_regola;
            regola_scadenza.id_tipologia = t.id_tipologia;
            regola_scadenza.id_tipo_regola_scadenza = t.id_tipo_regola_scadenza;
            regola_scadenza.intervallo = t.intervallo;
            regola_scadenza.note = t.note;
            regola_scadenza.ordine = t.ordine;
            await regola_scadenza.Save_ToDBAsync();
        }
    }
}
