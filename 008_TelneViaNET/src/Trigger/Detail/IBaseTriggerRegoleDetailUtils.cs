/*
 * Contract for per-rule detail handlers. Every method takes the MDBApplication explicitly.
 * Handlers read, create, update and delete details keyed by a rule id, and evaluate rules against
 * a data row or a user event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Trigger;

namespace TelneVia.Trigger.Detail
{
	public interface IBaseTriggerRegoleDetailUtils
	{
		/// <summary>
		/// detailData is typed object, so each implementation decides its shape.
		/// </summary>
		Task<object> GetDetailByRegolaAsync(MDBApplication app, int idRegola, object detailData);
		object GetDetailByRegola(MDBApplication app, int idRegola, object detailData);
		string GetFiltroListaCampi(MDBApplication app);
		Task CreateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola);
		Task UpdateAsync(MDBApplication app, TriggerRegoleExtendedApiModel model, int idRegola);
		Task DeleteByRegolaAsync(MDBApplication app, int idRegola);
		void Process(MDBApplication app, MDBDataRow dataRow, List<TriggerRegoleExtendedApiModel> regole, string colonna);
		void ProcessUserEvent(MDBApplication app, Dictionary<string, string> val, List<TriggerRegoleExtendedApiModel> regole);
	}
}
