/*
 * Trigger rule detail API shape: its own id plus an id_regola reference.
 */
namespace TelneVia.DbProviderModels.Trigger
{
	public interface ITriggerRegoleDetailApiModel
	{
		int id { get; set; }
		int id_regola { get; set; }
	}
}
