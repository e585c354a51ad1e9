/*
 * Reads and writes the recipient rows of rule email templates; each row links a template id to a
 * user or a group. The list query joins users and groups to also return their names. One private
 * method serves both the sync and async callers, chosen by a flag. Create adds a row per user id,
 * then a row per group id, and saves them together only when there is at least one. Delete removes
 * every row of a template id.
 */
using TelneVia.DBClasses.trigger;
using TelneVia.DbProviderModels.Trigger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelneVia.Trigger.Email
{
    static class TriggerRegoleModelliEmailDestinatariUtils
    {
		internal static Task<IEnumerable<TriggerRegoleModelliEmailDestinatariApiModel>> GetListAsync(MDBApplication app)
        {
			return GetListAsync(app, false);
        }

		internal static IEnumerable<TriggerRegoleModelliEmailDestinatariApiModel> GetList(MDBApplication app)
		{
			// With sync true the private method never reaches an await, so the returned task is
			// already finished and GetResult just takes its value.
			return GetListAsync(app, true).GetAwaiter().GetResult();
		}

		private static async Task<IEnumerable<TriggerRegoleModelliEmailDestinatariApiModel>> GetListAsync(MDBApplication app, bool sync)
		{
			StringBuilder sb = new StringBuilder();

			// {3} is the id column used by both joins. LEFT JOIN keeps recipient rows whose user
			// or group has no match, with a null name.
			sb.AppendFormat(@"SELECT trmed.user_id, u.{0} AS utente, trmed.group_id, g.{0} AS gruppo, id_trigger_regola_modello_email
							FROM trigger_regole_modelli_email_destinatari AS trmed
							LEFT JOIN {1} AS u on trmed.user_id = u.{3}
							LEFT JOIN {2} AS g on trmed.group_id = g.{3}",
								app.Vn("Name"),
								app.Vn("$$S_Users"),
								app.Vn("$$S_Groups"),
								app.Vn("ID")
								);
			if (sync)
			{
				return app.db.GetData<TriggerRegoleModelliEmailDestinatariApiModel>(sb.ToString());
			}

			return await app.db.GetDataAsync<TriggerRegoleModelliEmailDestinatariApiModel>(sb.ToString());
		}

		internal static Task CreateAsync(MDBApplication app, TriggerRegoleModelliEmailApiModel model, int id)
		{
			MDB_DBClassList<trigger_regole_modelli_email_destinatari> list = new MDB_DBClassList<trigger_regole_modelli_email_destinatari>(app);
			// Each row created here sets only one of user_id and group_id, users first and then
			// groups.
			if (model.id_utenti.Any())
			{
				list.AddRange(model.id_utenti.Select(x => new trigger_regole_modelli_email_destinatari(app) { id_trigger_regola_modello_email = id, user_id = x }));
			}

			if (model.id_gruppi.Any())
			{
				list.AddRange(model.id_gruppi.Select(x => new trigger_regole_modelli_email_destinatari(app) { group_id = x, id_trigger_regola_modello_email = id }));
			}

			// Skips the save when both id lists are empty.
			if (list.Any())
			{
				return list.SaveToDbAsync();
			}
			return Task.CompletedTask;
		}

		internal static Task DeleteAsync(MDBApplication app, int id)
		{
			MDB_DBClassList<trigger_regole_modelli_email_destinatari> list = new MDB_DBClassList<trigger_regole_modelli_email_destinatari>(app);
			// Removes the whole recipient set of one template, which lets an update recreate it
			// from scratch.
			return list.Delete_FromDBAsync($"id_trigger_regola_modello_email = {id}");
		}

	}
}
