/*
 * Fires value-change trigger rules for one column of a data row, and stores their detail records.
 * Process keeps the rules whose detail names the changed column. It passes each one through Check,
 * which tests the row's old and new values against the rule's expected-value kinds through
 * CheckTipologia. For each rule that passes, it sends an email listing the column's old and new
 * lookup values. CreateAsync and UpdateAsync copy the API model's fields onto a
 * trigger_regole_cambio_valore record and save it; UpdateAsync first loads the existing record by
 * the model's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.DBClasses.trigger;
using TelneVia.Trigger.TipiEventi;

namespace TelneVia.Trigger.Detail
{
    public class TriggerRegoleModificaValoreUtils : BaseTriggerRegoleDetailUtils<trigger_regole_cambio_valore, TriggerRegoleCambioValoreApiModel>
    {
        /// <summary>
        /// Every rule in regole must carry a trigger_regole_cambio_valore detail, because the
        /// filter casts it directly and any other detail type throws. ToList takes the matching
        /// rules before the loop starts.
        /// </summary>
        public override void Process(MDBApplication app, MDBDataRow dataRow, List<TriggerRegoleExtendedApiModel> regole, string colonna)
        {
            foreach (TriggerRegoleExtendedApiModel regola in regole.Where(x => ((trigger_regole_cambio_valore)x.detail).nome_campo == colonna).ToList())
            {
                if (Check(app, dataRow, regola, colonna))
                {
                    // Only the TaskManager event type is handled. Any other id throws, which also
                    // stops processing of the rules still left in the loop.
                    foreach (int idTipoEvento in regola.id_tipi_eventi)
                    {
                        switch (idTipoEvento)
                        {
                            case (int)TipiEventiKey.TaskManager:
                                // The column metadata is found by field name in the row's own
                                // class, so raw stored values can be turned into lookup values.
                                // FirstOrDefault yields null when no column matches.
                                MDBColumn column = dataRow.Class.GetColumns().FirstOrDefault(x => x.FieldName == colonna);

                                // One change entry is built. For example, a column changed from 1
                                // to 2 gives vecchio_valore as GetLookupValue(1) and nuovo_valore
                                // as GetLookupValue(2).
                                List<TriggerRegoleModifiedDataApIModel> modifiche = new List<TriggerRegoleModifiedDataApIModel>
                                {
                                    new TriggerRegoleModifiedDataApIModel
                                    {
                                        nome_campo = colonna,
                                        nuovo_valore = column!.GetLookupValue(dataRow[colonna]),
                                        vecchio_valore = column!.GetLookupValue(dataRow.OldValue(colonna))
                                    }
                                };

                                TriggerInvioEmailUtils.Send(app, regola, dataRow, modifiche);
                                break;
                            default:
                                throw new MDBEndUserException($"Tipo evento non implementato");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The column is taken from the table named by the rule rather than from dataRow.Class.
        /// Both conditions must hold; because &amp;&amp; short-circuits, the new value is not
        /// checked once the old value fails.
        /// </summary>
        private bool Check(MDBApplication app, MDBDataRow dataRow, TriggerRegoleExtendedApiModel regola, string colonna)
        {
            MDBColumn column = app.GetTable(regola.nome_tabella, false).GetColumns()[colonna];

            trigger_regole_cambio_valore valoriCheck = (trigger_regole_cambio_valore)regola.detail;

            return
                CheckTipologia(valoriCheck.id_tipo_valore_vecchio, column, dataRow.OldValue(colonna), valoriCheck.valore_vecchio) &&
                CheckTipologia(valoriCheck.id_tipo_valore_nuovo, column, dataRow[colonna], valoriCheck.nuovo_valore);
        }

        /// <summary>
        /// NessunValore passes only a null value and QualsiasiValore passes anything.
        /// ValoreSpecifico compares the lowercased text of the value with the lowercased expected
        /// text. Any unknown kind throws.
        /// </summary>
        private bool CheckTipologia(int idTipoValore, MDBColumn col, object valore, string valoreSpecifico)
        {
            switch (idTipoValore)
            {
                case (int)TipiValoreKey.NessunValore:
                    return valore == null;
                case (int)TipiValoreKey.QualsiasiValore:
                    return true;
                case (int)TipiValoreKey.ValoreSpecifico:
                    if (valore == null)
                        return false;
                    string val = valore.ToString()!.ToLower();

                    // Boolean values are normalised first. A stored 1 or True becomes "true" and
                    // matches an expected "TRUE"; anything else, such as 0, becomes "false".
                    if (col.DataType == EColumnDataType.Boolean)
                        val = val == "1" || val == "true" ? "true" : "false";

                    return val == valoreSpecifico.ToLower();
                default:
                    throw new MDBEndUserException($"Tipologia cambio valore non implementata");
            }
        }

        /// <summary>
        /// The save task is returned without awaiting, so the caller observes its completion or
        /// failure.
        /// </summary>
        public override Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            TriggerRegoleCambioValoreApiModel t = (TriggerRegoleCambioValoreApiModel)GetModelClass(model);

            trigger_regole_cambio_valore regola = new trigger_regole_cambio_valore(app)
            {
                id_regola = idRegola,
                id_tipo_valore_nuovo = t.id_tipo_valore_nuovo,
                id_tipo_valore_vecchio = t.id_tipo_valore_vecchio,
                nome_campo = t.nome_campo,
                nuovo_valore = t.nuovo_valore,
                valore_vecchio = t.valore_vecchio
            };

            return regola.Save_ToDBAsync();
        }

        /// <summary>
        /// The record is loaded by the model's own id, but id_regola is then taken from the
        /// idRegola argument.
        /// </summary>
        public override async Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
        {
            TriggerRegoleCambioValoreApiModel t = (TriggerRegoleCambioValoreApiModel)GetModelClass(model);

            trigger_regole_cambio_valore regola = new trigger_regole_cambio_valore(app);
            await regola.Load_FromDBAsync(t.id);

            regola.id_regola = idRegola;
            regola.id_tipo_valore_nuovo = t.id_tipo_valore_nuovo;
            regola.id_tipo_valore_vecchio = t.id_tipo_valore_vecchio;
            regola.nome_campo = t.nome_campo;
            regola.nuovo_valore = t.nuovo_valore;
            regola.valore_vecchio = t.valore_vecchio;

            await regola.Save_ToDBAsync();
        }
    }
}
