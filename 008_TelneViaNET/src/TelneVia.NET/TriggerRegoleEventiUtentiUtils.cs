/*
 * Serves rules driven by record changes and by user events, with no stored detail. Create, update
 * and delete are no-ops, and detail reads return an empty object. Process skips rows with no
 * modified values and rules whose filter rule the row fails. For event type 1 it builds an old/new
 * list of every modified field, using column lookup values, before sending email. ProcessUserEvent
 * sends email for type 1 from a key/value dictionary with an empty change list. In both methods
 * types 2 to 6 throw an end-user exception and other ids are ignored.
 */
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.TipiEventi;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia.Trigger.Detail
{
	public class TriggerRegoleEventiUtentiUtils : IBaseTriggerRegoleDetailUtils
	{
		public Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
		{
			return Task.CompletedTask;
		}

		public Task DeleteByRegolaAsync(MDBApplication app, int idRegola)
		{
			return Task.CompletedTask;
		}

		public object GetDetailByRegola(MDBApplication app, int idRegola, object detailData)
		{
			return new object();
		}

		public Task<object> GetDetailByRegolaAsync(MDBApplication app, int idRegola, object detailData)
		{
			return Task.FromResult<object>(new object());
		}

		public string GetFiltroListaCampi(MDBApplication app)
		{
			return null;
		}

		public void Process(MDBApplication app, MDBDataRow dataRow, List<TriggerRegoleExtendedApiModel> regole, string colonna)
		{
			// An unchanged row triggers nothing, even for rules without a filter.
			if (dataRow.ModifiedValues.Count == 0)
			{
				return;
			}

			foreach (var regola in regole)
			{
				// Rules without a filter always pass; with one, the row must satisfy the
				// referenced rule through CheckRegola.
				if (regola.id_regola_filtro.HasValue)
				{
					if (!dataRow.CheckRegola(regola.id_regola_filtro.Value))
					{
						continue;
					}
				}

				foreach (var te in regola.id_tipi_eventi)
				{
					switch (te)
					{
						case 1:
							// Built afresh for each type-1 id, so a rule listing 1 twice sends two
							// emails with identical lists.
							List<TriggerRegoleModifiedDataApIModel> modifiedlist = new List<TriggerRegoleModifiedDataApIModel>();
							foreach (var modValue in dataRow.ModifiedValues)
							{
								// Finds the column metadata by field name so that raw current and
								// old values can be translated through GetLookupValue.
								var column = dataRow.Class.GetColumns().FirstOrDefault(x => x.FieldName == modValue.Key);
								modifiedlist.Add(new TriggerRegoleModifiedDataApIModel()
								{
									nome_campo = modValue.Key,
									nuovo_valore = column.GetLookupValue(dataRow[modValue.Key]),
									vecchio_valore = column.GetLookupValue(dataRow.OldValue(modValue.Key))
								});
							}
							TriggerInvioEmailUtils.Send(app, regola, dataRow, modifiedlist);
							break;
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
							throw new MDBEndUserException("Tipo evento non implementato");
                        // Ids outside 1 to 6 fall through silently.
                        default:
                            break;
                    }
                }
			}
		}

		public void ProcessUserEvent(MDBApplication app, Dictionary<string, string> val, List<TriggerRegoleExtendedApiModel> regole)
		{
			foreach (var regola in regole)
			{
				foreach (var te in regola.id_tipi_eventi)
				{
					switch (te)
					{
						case 1:
							// There is no data row here, so Send gets the dictionary val and an
							// empty change list.
							TriggerInvioEmailUtils.Send(app, regola, val, new List<TriggerRegoleModifiedDataApIModel>());
							break;
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
							throw new MDBEndUserException("Tipo evento non implementato");
                        default:
                            break;
                    }
                }
			}
		}

		public Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
		{
			return Task.CompletedTask;
		}
	}
}
