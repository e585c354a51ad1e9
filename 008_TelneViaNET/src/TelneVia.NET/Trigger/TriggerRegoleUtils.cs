/*
 * Manages trigger rules and sends rule processing to the handler for one rule type. The
 * constructor fixes the rule type and picks a detail handler for it once. All instance methods
 * then hand their type-specific work to that handler. Process and ProcessUserEvent choose matching
 * rules from the cached provider in TriggerUtils. CreateAsync, UpdateAsync and DeleteAsync change
 * the rule, its optional filter rule, its events and its detail inside one transaction. After the
 * commit they reload the cache, so later processing sees the change.
 */
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.Detail;
using TelneVia.Trigger.Email;
using TelneVia.Trigger.TipiEventi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelneVia.Trigger
{
    public class TriggerRegoleUtils
    {
        private EVTAFENApplication App { get; }
        private int IdTipoRegola { get; }
        /// <summary>
        /// Assigned once in the constructor from IdTipoRegola.
        /// </summary>
        private IBaseTriggerRegoleDetailUtils UtilDetail { get; set; }

        public TriggerRegoleUtils(EVTAFENApplication app, int idTipoRegola)
        {
            App = app;
            IdTipoRegola = idTipoRegola;

            UtilDetail = GetUtilDetail();
        }

        /// <summary>
        /// Any other type id throws, so constructing this class with an unsupported type fails at
        /// once.
        /// </summary>
        private IBaseTriggerRegoleDetailUtils GetUtilDetail()
        {
            switch (IdTipoRegola)
            {
                case _TipoRegola.Scadenza:
                    return new TriggerRegoleScadenzaUtils();
                case _TipoRegola.ModificaValore:
                    return new TriggerRegoleModificaValoreUtils();
                case _TipoRegola.NuovoRecord:
                    return new TriggerRegoleNuovoRecordUtils();
                case _TipoRegola.EliminaRecord:
                    return new TriggerRegoleEliminaRecordUtils();
                case _TipoRegola.ModificaRecord:
                    return new TriggerRegoleModificaRecordUtils();
                case _TipoRegola.EventiUtenti:
                    return new TriggerRegoleEventiUtentiUtils();
                case _TipoRegola.ScadenziarioHelpDesk:
                    return new TriggerScadenziarioHelpDeskUtils();
                default:
                    throw new NotImplementedException("Tipologia di regola non implementata");
            }
        }

        internal static Task<List<TriggerRegoleExtendedApiModel>> GetRegoleAsync(EVTAFENApplication app)
        {
            return GetRegoleAsync(app, false);
        }

        internal static List<TriggerRegoleExtendedApiModel> GetRegole(EVTAFENApplication app)
        {
            // Blocks on the private method with sync set to true. That path uses the synchronous
            // GetData and awaits nothing.
            return GetRegoleAsync(app, true).GetAwaiter().GetResult();
        }

        private static async Task<List<TriggerRegoleExtendedApiModel>> GetRegoleAsync(EVTAFENApplication app, bool sync)
        {
            var sb = new StringBuilder();
            // Only active rules are loaded.
            sb.AppendFormat(@"SELECT id, attiva, nome, descrizione, id_tipo_regola, nome_tabella, id_regola_filtro, codename
							FROM trigger_regole
							WHERE attiva = {0}",
                app.Vv(true));
            if (sync)
            {
                return app.db.GetData<TriggerRegoleExtendedApiModel>(sb.ToString()).ToList();
            }
            else
            {
                var regole = await app.db.GetDataAsync<TriggerRegoleExtendedApiModel>(sb.ToString());
                return regole.ToList();
            }
        }

        public Task<IEnumerable<TriggerRegoleListaCampiApiModel>> GetListaCampiAsync(string nomeTabella)
        {
            var sb = new StringBuilder();
            // Lists the fields of one table. The detail handler adds its own extra clause in front
            // of ORDER BY, and the results are sorted by description.
            sb.AppendFormat(@"SELECT {0} AS id, {1} AS descrizione, {2} AS tipo_campo, {3} AS tipo_visualizzazione_campo
							FROM {4} 
							WHERE {5} = {6}
							{7}
							ORDER BY {1}",
                App.Vn("NomeCampo"), App.Vn("DescrizioneCampo"), App.Vn("TipoCampo"), App.Vn("TipoVisualizzazioneCampo"),
                App.Vn(Const._ListaCampi), App.Vn("NomeTabella"), App.Vv(nomeTabella),
                UtilDetail.GetFiltroListaCampi(App));

            return App.db.GetDataAsync<TriggerRegoleListaCampiApiModel>(sb.ToString());
        }

        public static Task<BaseQueryRespApiModel> GetListAsync(EVTAFENApplication app, DataParams model)
        {
            var sb = new StringBuilder();
            // The inner select is wrapped as a derived table named query, so the caller's filter
            // can use computed columns such as senza_tabella and id_eventi.
            sb.AppendFormat(@"SELECT *
							FROM (
								SELECT tr.id, tr.attiva, tr.nome, tr.descrizione, tr.id_tipo_regola, tr.nome_tabella, tr.data_creazione, 
								tr.utente_creazione
								, tr.id_regola_filtro, q.id_eventi, l.{0} AS descrizione_tabella
								, r.internal_state as filter_builder_internal_state
							", app.Vn(ListaCampi.Descrizione));
            if (app.db.DbProvider == EDbProvider.PostgreSql)
            {
                // senza_tabella is true when the LEFT JOIN finds no matching row in the list table
                // for the rule's table name.
                sb.AppendFormatNewLine(@",case when l.{0} is null
				then true
				else false
				end as senza_tabella", app.Vn(ListaCampi.CodificaElemento));
            }
            else
            {
                sb.AppendFormatNewLine(@", senza_tabella = CONVERT(bit,case when l.{0} is null
				then 1
				else 0
				end)", app.Vn(ListaCampi.CodificaElemento));
            }
            sb.AppendFormat(@"FROM trigger_regole AS tr 
								LEFT JOIN {0} AS l ON tr.nome_tabella = l.{1} 
								left join regole r on r.id = tr.id_regola_filtro
								",
                app.Vn(Const._Lista), app.Vn(ListaCampi.NomeTabella));
            if (app.db.DbProvider == EDbProvider.PostgreSql)
            {
                // id_eventi is a pipe-separated list with a pipe at each end. For example, events
                // 2 and 5 give "|2|5|", so a filter on "|5|" does not match 15. A rule with no
                // events gets NULL here.
                sb.AppendLine(@"LEFT JOIN LATERAL (
									SELECT CONCAT('|', STRING_AGG(te.id_tipo_evento::TEXT, '|'), '|') AS id_eventi, id_regola
									FROM trigger_eventi AS te
									WHERE te.id_regola = tr.id 
									GROUP BY id_regola
								) AS q ON q.id_regola = tr.id ");
            }
            else
            {
                // STUFF drops the leading pipe of the concatenated list, and CONCAT then adds a
                // pipe at each end. A rule with no events gets "||" because CONCAT treats NULL as
                // empty.
                sb.AppendLine(@"CROSS APPLY (
									SELECT CONCAT('|', STUFF((
										SELECT'|' + CAST(te.id_tipo_evento AS NVARCHAR(MAX))
										FROM trigger_eventi AS te
										WHERE te.id_regola = tr.id
										FOR XML PATH ('')
									),1,1,''), '|') AS id_eventi
								) AS q ");
            }
            sb.AppendLine(") AS query ");

            var where = app.handleFilter(model.filter, model.filterParams);
            if (where.HasValue())
            {
                sb.AppendFormat("WHERE {0}", where);
            }

            return app.db.GetCustomQueryRespAsync<TriggerRegoleDataApiModel>(model, sb);
        }

        public Task<object> GetDetailAsync(int id, object detailData)
        {
            return UtilDetail.GetDetailByRegolaAsync(App, id, detailData);
        }

        public object GetDetail(int id, object detailData)
        {
            return UtilDetail.GetDetailByRegola(App, id, detailData);
        }

        internal void Process(EVTAFENDataRow dataRow, string colonna)
        {
            // Chooses cached rules of this type whose table name matches the row's table, ignoring
            // case, and that have at least one event type.
            var listaRegole = TriggerUtils.GetProvider(App).Regole
                .Where(x => x.id_tipo_regola == IdTipoRegola)
                .Where(x => string.Equals(dataRow.Class.Table.Name, x.nome_tabella, StringComparison.InvariantCultureIgnoreCase))
                .Where(x => x.id_tipi_eventi.Any())
                .ToList();
            UtilDetail.Process(App, dataRow, listaRegole, colonna);
        }

        public void ProcessUserEvent(Dictionary<string, string> val, string codename)
        {
            // Rules for user events are matched by exact codename instead of by table.
            var listaRegole = TriggerUtils.GetProvider(App).Regole
                .Where(x => x.id_tipo_regola == IdTipoRegola)
                .Where(x => x.codename == codename)
                .Where(x => x.id_tipi_eventi.Any())
                .ToList();
            UtilDetail.ProcessUserEvent(App, val, listaRegole);
        }

        public async Task CreateAsync(TriggerRegoleExtendedApiModel model)
        {
            try
            {
                App.db.BeginTransaction();

                //Salvataggio su tabella TRIGGER_REGOLE
                var entity = new DBClasses.trigger.trigger_regole(App)
                {
                    attiva = model.attiva,
                    data_creazione = App.db.Now,
                    descrizione = model.descrizione,
                    id_tipo_regola = model.id_tipo_regola,
                    nome = model.nome,
                    nome_tabella = model.nome_tabella,
                    utente_creazione = App.CurrentUser.Name
                };
                // The filter rule is saved first so that its id can be stored on the trigger rule.
                if (model.condizione_regola == 1)
                {
                    var l_regola = new TelneVia.DBClasses.Regole.regole(App);
                    l_regola.nome_regola = "Regola trigger eventi";
                    l_regola.id_tipologia_regola = 4;
                    l_regola.priorita = 1;
                    l_regola.internal_state = model.filterBuilderModel.internalState;
                    l_regola.where_sql = App.handleFilter(model.filterBuilderModel.filter, model.filterBuilderModel.filterParams, null);
                    await l_regola.Save_ToDBAsync();
                    entity.id_regola_filtro = l_regola.id;
                }
                // The trigger rule is saved before the detail and the events because both need
                // entity.id.
                await entity.Save_ToDBAsync();

                //Salvataggio su tabella regola specifica
                await UtilDetail.CreateAsync(App, model, entity.id);

                //Salvataggio su tabella TRIGGER_EVENTI
                await TriggerEventiUtils.CreateAsync(App, model.id_tipi_eventi, entity.id);

                // The commit comes before the reload, so the reload reads the saved rows.
                App.db.CommitTransaction();

                //Ricaricamento delle regole in memoria dell'applicazione
                await TriggerUtils.ReloadProviderAsync(App);
            }
            catch
            {
                // Undoes the whole transaction, then rethrows the original exception.
                App.db.RollbackTransaction();
                throw;
            }
        }

        public async Task UpdateAsync(TriggerRegoleExtendedApiModel model)
        {
            try
            {
                App.db.BeginTransaction();

                var entity = new DBClasses.trigger.trigger_regole(App);
                await entity.Load_FromDBAsync(model.id);
                entity.attiva = model.attiva;
                entity.descrizione = model.descrizione;
                entity.id_tipo_regola = model.id_tipo_regola;
                entity.nome = model.nome;
                entity.nome_tabella = model.nome_tabella;
                // The value from the model is set first, and the branches below may overwrite or
                // clear it.
                entity.id_regola_filtro = model.id_regola_filtro;

                if (model.condizione_regola == 1)
                {
                    var l_regola = new TelneVia.DBClasses.Regole.regole(App);

                    // An existing filter rule is loaded and updated. Otherwise a new one is
                    // created with the same defaults that CreateAsync uses.
                    if (model.id_regola_filtro != null)
                    {
                        await l_regola.Load_FromDBAsync(model.id_regola_filtro);
                    }
                    else
                    {
                        l_regola.nome_regola = "Regola trigger eventi";
                        l_regola.id_tipologia_regola = 4;
                        l_regola.priorita = 1;
                    }
                    l_regola.internal_state = model.filterBuilderModel.internalState;
                    l_regola.where_sql = App.handleFilter(model.filterBuilderModel.filter, model.filterBuilderModel.filterParams, null);
                    await l_regola.Save_ToDBAsync();
                    entity.id_regola_filtro = l_regola.id;
                    await entity.Save_ToDBAsync();
                }
                else if (model.id_regola_filtro != null)
                {
                    // The link is cleared and saved before the old filter rule is deleted, so the
                    // trigger rule no longer points at it.
                    entity.id_regola_filtro = null;
                    await entity.Save_ToDBAsync();

                    var oldRegola = new TelneVia.DBClasses.Regole.regole(App);
                    await oldRegola.Load_FromDBAsync(model.id_regola_filtro);
                    await oldRegola.Delete_FromDBAsync();
                }
                else
                {
                    await entity.Save_ToDBAsync();
                }

                await UtilDetail.UpdateAsync(App, model, entity.id);

                await TriggerEventiUtils.UpdateAsync(App, model.id_tipi_eventi, entity.id);

                App.db.CommitTransaction();

                await TriggerUtils.ReloadProviderAsync(App);
            }
            catch
            {
                App.db.RollbackTransaction();
                throw;
            }
        }

        public async Task DeleteAsync(int id)
        {
            try
            {
                App.db.BeginTransaction();

                //Modelli email
                await TriggerRegoleModelliEmailUtils.DeleteBaseAsync(App, id);

                //Eventi
                await TriggerEventiUtils.DeleteByRegolaAsync(App, id);

                await UtilDetail.DeleteByRegolaAsync(App, id);

                //Regola
                var entity = new DBClasses.trigger.trigger_regole(App);
                await entity.Load_FromDBAsync(id);
                await entity.Delete_FromDBAsync();

                App.db.CommitTransaction();

                await TriggerUtils.ReloadProviderAsync(App);
            }
            catch
            {
                App.db.RollbackTransaction();
                throw;
            }
        }
    }
}
