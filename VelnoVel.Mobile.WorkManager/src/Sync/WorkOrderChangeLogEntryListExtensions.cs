/*
 * Checks which kinds of records a work order change log touches, each by whether the matching id
 * is set on any entry. An empty list returns false for every check.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public static class WorkOrderChangeLogEntryListExtensions
	{
		public static bool HasDocumentChanges(this List<WorkOrderChangeLogEntry> changeLog)
		{
			return changeLog.Any(x => x.DocumentId.HasValue);
		}

		public static bool HasLabourChanges(this List<WorkOrderChangeLogEntry> changeLog)
		{
			return changeLog.Any(x => x.TaskLabourId.HasValue);
		}

		public static bool HasSparesChanges(this List<WorkOrderChangeLogEntry> changeLog)
		{
			return changeLog.Any(x => x.TaskSpareId.HasValue);
		}

		public static bool HasTaskChanges(this List<WorkOrderChangeLogEntry> changeLog)
		{
			// An entry with a TaskId and a TaskSpareId but no labour or document id still counts
			// as a task change.
			return changeLog.Any(x => !x.TaskLabourId.HasValue && !x.DocumentId.HasValue && x.TaskId.HasValue);
		}

		public static bool HasWorkOrderDowntimesChanges(this List<WorkOrderChangeLogEntry> changeLog)
		{
			return changeLog.Any(x => x.WorkOrderDowntimeId.HasValue);
		}
	}
}
