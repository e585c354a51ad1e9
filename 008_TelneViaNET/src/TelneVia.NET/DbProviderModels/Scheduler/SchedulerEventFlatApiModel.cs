/*
 * A scheduler event with its recurrence held in separate fields: frequency, separation, seven
 * nullable flags from mo to su, monthday, month, until and count. It also carries id, chiave and
 * id_tipo. The nullable fields let an unset value be told apart from false or zero.
 */
using System;

namespace TelneVia.DbProviderModels.Scheduler
{
    public class SchedulerEventFlatApiModel : SchedulerEventApiModel
    {
        public int id { get; set; }
        public int chiave { get; set; }
		public int id_tipo { get; set; }
		public string frequency { get; set; }
		public int separation { get; set; }
		public bool? mo { get; set; }
		public bool? tu { get; set; }
		public bool? we { get; set; }
		public bool? th { get; set; }
		public bool? fr { get; set; }
		public bool? sa { get; set; }
		public bool? su { get; set; }
		public int? monthday { get; set; }
		public int? month { get; set; }
		public DateTime? until { get; set; }
		public int? count { get; set; }
	}
}
