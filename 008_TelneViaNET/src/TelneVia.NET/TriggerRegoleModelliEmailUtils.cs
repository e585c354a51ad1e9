/*
 * Manages email templates attached to trigger rules: listing them with their recipients, creating,
 * updating and deleting them, plus a guard against removing an email model still in use. Reads
 * join each rule template to its email model and then attach user and group recipients from the
 * recipients helper, with one private method serving sync and async callers. Create and update
 * validate sender and recipient addresses, save the template, rewrite its recipient rows and
 * reload the trigger provider. Create, update and delete each run inside one database transaction
 * that is rolled back, with the exception rethrown, on any failure.
 */
using TelneVia.DBClasses.trigger;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelneVia.Trigger
{
    public static class TriggerRegoleModelliEmailUtils
    {
        /// <summary>
        /// Throws an end-user exception when any rule template row has this id_modello_email.
        /// </summary>
        public static async Task CheckAsync(MDBApplication app, int idModelloEmail)
        {
            trigger_regole_modelli_email entity = new trigger_regole_modelli_email(app);
            await entity.Load_FromDBFilterAsync($"id_modello_email = {idModelloEmail}");

            if (entity.ExistInDB)
            {
                throw new MDBEndUserException("Modello email associato ad una regola");
            }
        }

        public static Task<IEnumerable<TriggerRegoleModelliEmailApiModel>> GetAsync(MDBApplication app, int? idRegola = null)
        {
            return GetAsync(app, idRegola, false);
        }

		internal static IEnumerable<TriggerRegoleModelliEmailApiModel> Get(MDBApplication app, int? idRegola = null)
		{
			return GetAsync(app, idRegola, true).GetAwaiter().GetResult();
		}

		private static async Task<IEnumerable<TriggerRegoleModelliEmailApiModel>> GetAsync(MDBApplication app, int? idRegola, bool sync)
		{
			StringBuilder sb = new StringBuilder();
			// The subject comes from the email model when one is linked, otherwise from the
			// template itself. Text and default template come only from the model, so they are
			// null when the left join finds no model.
			sb.Append(
@"SELECT trme.id, trme.id_modello_email, trme.mittente, trme.alias_mittente, trme.id_tipo_destinatario, 
						trme.expr_destinatari, coalesce(me.oggetto,trme.oggetto) as oggetto, me.testo, me.template_predefinito, trme.id_trigger_regola
						FROM trigger_regole_modelli_email AS trme
						left JOIN modelli_email AS me On trme.id_modello_email = me.id");

			if (idRegola.HasValue)
			{
				// Without idRegola the templates of all rules are returned.
				sb.AppendFormatNewLine(" WHERE trme.id_trigger_regola = {0}", idRegola);
			}


			IEnumerable < TriggerRegoleModelliEmailDestinatariApiModel > dest = null;
			IEnumerable<TriggerRegoleModelliEmailApiModel> res;
			
			if (sync)
			{
				res = app.db.GetData<TriggerRegoleModelliEmailApiModel>(sb.ToString());

				// Recipients are read for all templates, unfiltered, and matched to each template
				// in memory below.
				dest = TriggerRegoleModelliEmailDestinatariUtils.GetList(app);
			}
			else
			{
				res = await app.db.GetDataAsync<TriggerRegoleModelliEmailApiModel>(sb.ToString());
				dest = await TriggerRegoleModelliEmailDestinatariUtils.GetListAsync(app);
			}

			if (res.Count() == 0)
			{
				return res;
			}


			// Example: template 7 with recipient rows user 3, user 5 and group 2 gets id_utenti
			// [3, 5], utenti set to the two user names joined by commas, and id_gruppi [2]. A
			// template with no user or group rows keeps whatever those properties already held.
			foreach (TriggerRegoleModelliEmailApiModel singleRes in res)
			{
				var dest2 = dest.Where(p => p.id_trigger_regola_modello_email == singleRes.id);
				// dest2 is a lazy query; ToList materialises each user or group subset once,
				// before it is tested and projected.
				var dest3 = dest2.Where(x => x.user_id.HasValue).ToList();
				if (dest3.Any())
				{
					singleRes.id_utenti = dest3.Select(x => x.user_id.Value).ToList();
					singleRes.utenti = string.Join(",", dest3.Select(x => x.utente));
				}

				dest3 = dest2.Where(x => x.group_id.HasValue).ToList();
				if (dest3.Any())
				{					
					singleRes.gruppi = string.Join(",", dest3.Select(x => x.gruppo));
					singleRes.id_gruppi = dest3.Select(x => x.group_id.Value).ToList();
				}
			}

			return res;
		}


		public static async Task CreateAsync(MDBApplication app, TriggerRegoleModelliEmailApiModel model)
		{
			try
			{
				// The transaction opens before validation, so a Check failure also goes through
				// the rollback path.
				app.db.BeginTransaction();

				Check(app, model);

				trigger_regole_modelli_email entity = new trigger_regole_modelli_email(app)
				{
					alias_mittente = model.alias_mittente,
					expr_destinatari = model.expr_destinatari,
					id_modello_email = model.id_modello_email,
					id_tipo_destinatario = model.id_tipo_destinatario,
					id_trigger_regola = model.id_trigger_regola,
					mittente = model.mittente,
					oggetto = model.oggetto
				};

				await entity.Save_ToDBAsync();

				// Recipient rows need the generated entity.id, so the template is saved first.
				await TriggerRegoleModelliEmailDestinatariUtils.CreateAsync(app, model, entity.id);

				// The provider reload runs before the commit, inside the same try block.
				await TriggerUtils.ReloadProviderAsync(app);
				app.db.CommitTransaction();
			}
			catch
			{
				app.db.RollbackTransaction();
				throw;
			}
		}

		public static async Task UpdateAsync(MDBApplication app, TriggerRegoleModelliEmailApiModel model)
		{
			try
			{
				app.db.BeginTransaction();

				Check(app, model);

				trigger_regole_modelli_email entity = new trigger_regole_modelli_email(app);
				// id_trigger_regola is not copied, so an update leaves the template on its
				// original rule.
				await entity.Load_FromDBAsync(model.id);

				entity.alias_mittente = model.alias_mittente;
				entity.expr_destinatari = model.expr_destinatari;
				entity.id_modello_email = model.id_modello_email;
				entity.id_tipo_destinatario = model.id_tipo_destinatario;
				entity.mittente = model.mittente;
				entity.oggetto = model.oggetto;

				await entity.Save_ToDBAsync();


				// Recipients are replaced wholesale: all existing rows are deleted, then recreated
				// from model.id_utenti and model.id_gruppi.
				await TriggerRegoleModelliEmailDestinatariUtils.DeleteAsync(app, entity.id);
				await TriggerRegoleModelliEmailDestinatariUtils.CreateAsync(app, model, entity.id);

				await TriggerUtils.ReloadProviderAsync(app);
				app.db.CommitTransaction();
			}
			catch
			{
				app.db.RollbackTransaction();
				throw;
			}
		}

		internal static async Task DeleteBaseAsync(MDBApplication app, int id)
		{
			trigger_regole_modelli_email entity = new trigger_regole_modelli_email(app);
			// The filter is on id_trigger_regola, so id here is a rule id and not a template id.
			await entity.Load_FromDBFilterAsync($"id_trigger_regola = {id}");

			// The recipient rows go before the template row they reference.
			await TriggerRegoleModelliEmailDestinatariUtils.DeleteAsync(app, entity.id);
			await TriggerUtils.ReloadProviderAsync(app);
			await entity.Delete_FromDBAsync(false);
		}

		/// <summary>
		/// Adds the transaction around DeleteBaseAsync, which is internal and opens none itself.
		/// </summary>
		public static async Task DeleteAsync(MDBApplication app, int id)
		{
			try
			{
				app.db.BeginTransaction();

				await DeleteBaseAsync(app, id);

				app.db.CommitTransaction();
			}
			catch
			{
				app.db.RollbackTransaction();
				throw;
			}
		}

		static void Check(MDBApplication app, TriggerRegoleModelliEmailApiModel model)
		{
			if (!model.mittente.IsValidEmailAddress())
			{
				throw new MDBEndUserException($"La mail mittente '{model.mittente}' non è valida");
			}

			switch (model.id_tipo_destinatario)
			{
				case 1:
				case 2:
					break;
				case 3:
					List<string> invalidMails = model.expr_destinatari.Split(";").Where(x => !x.IsValidEmailAddress()).ToList();
					if (invalidMails.Any())
					{
						throw new MDBEndUserException($"Email destinatari '{string.Join(",",invalidMails)}' non è valide");
					}
					break;
                default:
                    break;
            }
        }
    }
}
