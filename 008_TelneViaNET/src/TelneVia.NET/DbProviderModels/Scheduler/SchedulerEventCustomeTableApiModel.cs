/*
 * Base for the scheduler models: an optional entity id, an entity name, a table and a schema,
 * marked IApiModel.
 */
namespace TelneVia.DbProviderModels.Scheduler
{
    public class SchedulerEventCustomeTableApiModel : IApiModel
    {
        public int? entity_id { get; set; }
        public string entity_name { get; set; }
        public string table { get; set; }
        public string schema { get; set; }
    }
}
