/*
 * A SchedulerEventFlatApiModel tied to a rule through id_trigger_regola.
 */
using TelneVia.DbProviderModels.Scheduler;

namespace TelneVia.DbProviderModels.Trigger
{
    public class TriggerRegoleProgrammazioneApiModel : SchedulerEventFlatApiModel
    {
        public int id_trigger_regola { get; set; }
    }
}
