/*
 * Keeps sync counters for one record type and turns them into one localized summary line.
 * SyncResult owns one instance per type and raises its counters during a pass. It then calls
 * AppendProgressText on several instances in turn with a shared StringBuilder, so each call adds
 * its own line after any earlier text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncProgressRecord
	{
		public SyncProgressRecord(SyncProgressRecordType recordType)
		{
			RecordType = recordType;
		}

		/// <summary>
		/// SyncResult.UpdateDownload collects work-order server ids here. Being sets, they drop
		/// duplicates, and they do not count toward TotalCount.
		/// </summary>
		public HashSet<long> DownloadNewWorkOrderServerIds { get; set; } = new HashSet<long>();
		public HashSet<long> DownloadUpdatedWorkOrderServerIds { get; set; } = new HashSet<long>();

		public int DownloadCount { get; set; }
		public int IssuesCount { get; set; }
		public SyncProgressRecordType RecordType { get; set; }
		public int RemovedCount { get; set; }
		public int TotalCount => DownloadCount + RemovedCount + IssuesCount + UploadCount;

		public int UploadCount { get; set; }

		/// <summary>
		/// Downloads and uploads are reported together as updates; e.g. 2 downloaded and 1 uploaded
		/// give 3.
		/// </summary>
		private int UpdateCount => DownloadCount + UploadCount;

		public void AppendProgressText(StringBuilder sb)
		{
			// A type with no activity adds nothing, not even a separator.
			if (TotalCount == 0)
			{
				return;
			}

			if (sb.Length > 0)
			{
				sb.AppendLine();
			}

			sb.Append($"{GetRecordTypeText()}: ");
			var isEmpty = true;
			// isEmpty records whether a count has already been written, so later counts get a ', '
			// prefix; e.g. UpdateCount 3, RemovedCount 0 and IssuesCount 1 yield '<label>: 3
			// <updates>, 1 <error>'.
			if (UpdateCount > 0)
			{
				sb.Append($"{UpdateCount} " + (UpdateCount > 1 ? AppResources.SyncProgressUpdates : AppResources.SyncProgressUpdate));
				isEmpty = false;
			}

			if (RemovedCount > 0)
			{
				sb.Append($"{PrefixedCount(RemovedCount, isEmpty)} {AppResources.SyncProgressRemoved}");
				isEmpty = false;
			}

			if (IssuesCount > 0)
			{
				sb.Append($"{PrefixedCount(IssuesCount, isEmpty)} {(IssuesCount > 1 ? AppResources.SyncProgressErrors : AppResources.SyncProgressError)}");
			}
		}

		private static string PrefixedCount(int count, bool isEmpty)
		{
			return $"{(isEmpty ? "" : ", ")}{count}";
		}

		private string GetRecordTypeText()
		{
			switch (RecordType)
			{
				case SyncProgressRecordType.WorkOrders:
				{
					return AppResources.SyncProgressRecordTypeWorkOrders;
				}
				case SyncProgressRecordType.Spares:
				{
					return AppResources.SyncProgressRecordTypeSpares;
				}
				case SyncProgressRecordType.Tasks:
				{
					return AppResources.SyncProgressRecordTypeTasks;
				}
				case SyncProgressRecordType.Documents:
				{
					return AppResources.SyncProgressRecordTypeDocuments;
				}
				case SyncProgressRecordType.StaffMembers:
				{
					return AppResources.SyncProgressRecordTypeStaffMembers;
				}
				case SyncProgressRecordType.Labour:
				{
					return AppResources.SyncProgressRecordTypeLabour;
				}
				case SyncProgressRecordType.SystemOptions:
				{
					return AppResources.SyncProgressRecordTypeSystemOptions;
				}
				case SyncProgressRecordType.Templates:
				{
					return AppResources.SyncProgressRecordTypeTemplates;
				}
				case SyncProgressRecordType.WorkOrderDowntimes:
				{
					return AppResources.SyncProgressRecordTypeWorkOrderDowntimes;
				}
				default:
				{
					// Only the nine types listed above have labels; any other type that reaches
					// here throws.
					throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
