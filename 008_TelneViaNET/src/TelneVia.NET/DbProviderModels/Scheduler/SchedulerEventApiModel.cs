/*
 * A scheduler event: its id, optional section, all-day flag, description, start and end dates,
 * text, recurrence rule and exception data. It sits on the entity and table fields of
 * SchedulerEventCustomeTableApiModel and is marked ISchedulerEventApiModel.
 */
using System;

namespace TelneVia.DbProviderModels.Scheduler
{
    public class SchedulerEventApiModel : SchedulerEventCustomeTableApiModel, ISchedulerEventApiModel
    {
        public int id_evento { get; set; }
        public int? id_section { get; set; }
        public bool all_day { get; set; }
        public string description { get; set; }
        public string recurrence_rule { get; set; }
        public string recurrence_exception_expr { get; set; }
        public DateTime? exception_date { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public string text { get; set; }
    }
}
