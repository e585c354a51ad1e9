/*
 * Row shape linking an id_regola to an id_tag, keyed by its own id.
 */
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Trigger;

namespace TelneVia.DBClasses.Regole{
	public interface IRegoleEtichette
	{
		int id { get; set; }
		int id_regola { get; set; }
		int id_tag { get; set; }

	}
}
