/*
 * Minimal contract for trigger detail records: only the id_regola they reference.
 */
namespace TelneVia.DBClasses.trigger
{
	public interface ITriggerRegoleDetail
	{
		int id_regola { get; set; }
	}
}
