/*
 * Row shape linking an id_regola to an id_sla, keyed by its own id.
 */
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Trigger;

namespace TelneVia.DBClasses.Regole{
	public interface IRegoleSla
	{
		int id { get; set; }
		int id_regola { get; set; }
		int id_sla { get; set; }

	}
}
