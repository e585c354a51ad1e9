/*
 * Provides a generic base for rule-detail handlers that keep one detail row per rule in the table
 * of entity type T and read it back as API model J. Both read methods return caller-supplied
 * detail data unchanged when it is non-null, and only otherwise query the table by id_regola.
 * Deletion loads and removes the row through one entity instance created in the constructor.
 * Create, update and Process throw NotSupportedException unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace TelneVia.Trigger.Detail
{
	public abstract partial class BaseTriggerRegoleDetailUtils<T, J> : IBaseTriggerRegoleDetailUtils where T : MDB_DBClass, DBClasses.trigger.ITriggerRegoleDetail where J : DbProviderModels.Trigger.ITriggerRegoleDetailApiModel
	{
		/// <summary>
		/// Instance of T that supplies the table name for the read queries and performs the load
		/// and delete; a single instance serves every call on this handler.
		/// </summary>
		private MDB_DBClass Classe { get; }

		protected BaseTriggerRegoleDetailUtils()
		{
			// Activator.CreateInstance needs T to have a public parameterless constructor,
			// otherwise construction of the handler throws.
			Classe = (MDB_DBClass)Activator.CreateInstance(typeof(T));
		}

		public async Task<object> GetDetailByRegolaAsync(MDBApplication app, int idRegola, object detailData)
		{
			// A non-null detailData skips the query entirely, so a detail already at hand costs no
			// database round trip.
			if (detailData != null)
			{
				return detailData;
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("SELECT * FROM {0} WHERE id_regola = {1}", app.Vn(Classe.TableName), idRegola);
			return await app.db.GetDataSingleAsync<J>(sb.ToString());
		}

		public object GetDetailByRegola(MDBApplication app, int idRegola, object detailData)
		{
			if (detailData != null)
			{
				return detailData;
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("SELECT * FROM {0} WHERE id_regola = {1}", app.Vn(Classe.TableName), idRegola);
			return app.db.GetDataSingle<J>(sb.ToString());
		}

		/// <summary>
		/// Returns an empty string unless a subclass overrides it.
		/// </summary>
		public virtual string GetFiltroListaCampi(MDBApplication app)
		{
			return string.Empty;
		}

		public virtual Task CreateAsync(MDBApplication app, DbProviderModels.Trigger.TriggerRegoleExtendedApiModel model, int idRegola)
		{
			throw new NotSupportedException();
		}

		public virtual Task UpdateAsync(MDBApplication app, DbProviderModels.Trigger.TriggerRegoleExtendedApiModel model, int idRegola)
		{
			throw new NotSupportedException();
		}

		public virtual async Task DeleteByRegolaAsync(MDBApplication app, int idRegola)
		{
			// Binds the shared instance to the caller's application before loading, since the
			// constructor created it without one.
			Classe.MDBApp = app;
			await Classe.Load_FromDBFilterAsync($"id_regola = {idRegola}");
			await Classe.Delete_FromDBAsync(false);
		}

		public virtual void Process(MDBApplication app, MDBDataRow dataRow, List<DbProviderModels.Trigger.TriggerRegoleExtendedApiModel> regole, string colonna)
		{
			throw new NotSupportedException();
		}

		public void ProcessUserEvent(MDBApplication app, Dictionary<string, string> val, List<DbProviderModels.Trigger.TriggerRegoleExtendedApiModel> regole)
		{
			throw new NotSupportedException();
		}
	}

}
