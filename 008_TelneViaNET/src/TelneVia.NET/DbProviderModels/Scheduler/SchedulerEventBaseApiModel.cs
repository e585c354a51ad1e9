/*
 * Adds appointment_id to the entity and table fields of its base.
 */
namespace TelneVia.DbProviderModels.Scheduler
{
    public class SchedulerEventBaseApiModel : SchedulerEventCustomeTableApiModel
    {
        public int appointment_id { get; set; }
    }
}
