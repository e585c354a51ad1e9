/*
 * Serves a rule kind that keeps no detail row. Create, update and delete do nothing, detail reads
 * return a fresh empty object, and the field filter is null. Process walks every rule and each of
 * its event type ids: id 1 sends email with an empty change list, ids 2 to 6 throw an end-user
 * exception, and other ids are ignored. User events are not supported.
 */
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.TipiEventi;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelneVia.Trigger.Detail
{
	class TriggerRegoleEliminaRecordUtils : IBaseTriggerRegoleDetailUtils
	{
		public Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
		{
			return Task.CompletedTask;
		}

		public Task DeleteByRegolaAsync(MDBApplication app, int idRegola)
		{
			return Task.CompletedTask;
		}

		public Task<object> GetDetailByRegolaAsync(MDBApplication app, int idRegola, object detailData)
		{
			return Task.FromResult<object>(new object());
		}

		public object GetDetailByRegola(MDBApplication app, int idRegola, object detailData)
		{
			return new object();
		}

		public string GetFiltroListaCampi(MDBApplication app)
		{
			return null;
		}

		public void Process(MDBApplication app, MDBDataRow dataRow, List<TriggerRegoleExtendedApiModel> regole, string colonna)
		{
			// Every rule in regole runs for the row, with no check of id_regola_filtro or of
			// modified values; the change list passed to Send is always empty.
			foreach (var regola in regole)
			{
				foreach (var te in regola.id_tipi_eventi)
				{
					switch (te)
					{
						case 1:
							TriggerInvioEmailUtils.Send(app, regola, dataRow, new List<TriggerRegoleModifiedDataApIModel>());
							break;
						// Throws on the first such id, so with id_tipi_eventi {1, 2} the email for
						// 1 is sent before the exception for 2 and is not undone.
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
							throw new MDBEndUserException("Tipo evento non implementato");
					}
				}
			}
		}

		public Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola)
		{
			return Task.CompletedTask;
		}

		public void ProcessUserEvent(MDBApplication app, Dictionary<string, string> val, List<TriggerRegoleExtendedApiModel> regole)
		{
			throw new NotSupportedException();
		}

	}
}
