/*
 * Scheduler event API shape: an all-day flag, start and end dates, and recurrence exception text.
 */
using System;

namespace TelneVia.DbProviderModels.Scheduler
{
	public interface ISchedulerEventApiModel
	{
		bool all_day { get; set; }
		DateTime end_date { get; set; }
		string recurrence_exception_expr { get; set; }
		DateTime start_date { get; set; }
	}
}
