/*
 * Tracks one sync pass through three things: a status moved by Upload, Download, Complete, Cancel
 * and Fail; a Notification that collects failures; and one SyncProgressRecord per record type,
 * held in a fixed dictionary. Sync code reports work through the Increment and Update methods, and
 * each of them routes to the matching record. ProgressText gives the current status label.
 * BuildSummaryText, CompletedText and BuildFailureText turn the collected counts and failures into
 * text for the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncResult : ISyncResult
	{
		public SyncResult()
		{
			// Failures starts as Notification.Success(), and Fail appends to this same instance,
			// so the instance is never replaced.
			Failures = Notification.Success();
			Status = SyncProgressStatus.NotStarted;
		}

		public bool IsCancelled => Status == SyncProgressStatus.Cancelled;
		/// <summary>
		/// Relies on the enum's numeric order: any status whose value is at or below Downloading
		/// counts as running.
		/// </summary>
		public bool IsRunning => Status <= SyncProgressStatus.Downloading;

		/// <summary>
		/// Looks the record up directly in the dictionary, so a type missing from Progress throws
		/// KeyNotFoundException.
		/// </summary>
		public SyncProgressRecord this[SyncProgressRecordType recordType] => Progress[recordType];

		public string CompletedText
		{
			get
			{
				var sb = new StringBuilder();
				var isEmpty = true;
				// A part ends with a line break only when a later count tested in its check is
				// nonzero; e.g. 2 new work orders with all other totals zero give just '2 <new
				// text>' and no break.
				if (TotalDownloadNewWorkOrderCount >0)
				{
					var text = $"{TotalDownloadNewWorkOrderCount} {AppResources.SyncProgressWorkOrdersNew}";
					if (TotalDownloadUpdatedWorkOrderCount > 0 || TotalRemovedCount > 0 || TotalIssuesCount > 0)
					{
						sb.AppendLine(text);
					}
					else
					{
						sb.Append(text);
					}
					isEmpty = false;
				}
				if (TotalDownloadUpdatedWorkOrderCount > 0)
				{
					var text = $"{TotalDownloadUpdatedWorkOrderCount} {AppResources.SyncProgressWorkOrderUpdates}";
					if (TotalRemovedCount > 0 || TotalIssuesCount > 0)
					{
						sb.AppendLine(text);
					}
					else
					{
						sb.Append(text);
					}
					isEmpty = false;
				}
				if (TotalIssuesCount > 0)
				{
					// Issues get a ', ' prefix only when a work-order count was written before
					// them.
					var text = $"{PrefixedCount(TotalIssuesCount, isEmpty)} {(TotalIssuesCount > 1 ? AppResources.SyncProgressErrors : AppResources.SyncProgressError)}";
					sb.Append(text);
				}

				return sb.ToString();
			}
		}

		public Notification Failures { get; }
		/// <summary>
		/// Depends only on the Failures notification, not on Status.
		/// </summary>
		public bool HasFailed => !Failures.IsValid();

		public string ProgressText
		{
			get
			{
				switch (Status)
				{
					case SyncProgressStatus.NotStarted:
					case SyncProgressStatus.Started:
					{
						return AppResources.SyncProgressStatusStarted;
					}
					case SyncProgressStatus.Uploading:
					{
						return AppResources.SyncProgressStatusUploading;
					}
					case SyncProgressStatus.Downloading:
					{
						return AppResources.SyncProgressStatusDownloading;
					}
					case SyncProgressStatus.Completed:
					{
						return AppResources.SyncProgressStatusCompleted;
					}
					case SyncProgressStatus.Cancelled:
					{
						return AppResources.SyncProgressStatusCancelled;
					}
					case SyncProgressStatus.Failed:
					{
						return AppResources.SyncProgressStatusFailed;
					}
					default:
					{
						throw new ArgumentOutOfRangeException();
					}
				}
			}
		}

		public SyncProgressStatus Status { get; private set; }

		public int TotalCount => TotalIssuesCount + TotalDownloadCount + TotalUploadCount + TotalRemovedCount;
		/// <summary>
		/// Each Total property sums across every record in Progress each time it is read; nothing
		/// is cached.
		/// </summary>
		public int TotalDownloadCount => Progress.Values.Sum(s => s.DownloadCount);
		/// <summary>
		/// Within this class, only UpdateDownload adds ids, and only to the WorkOrders record's
		/// sets. An id repeated across calls counts once because the sets hold it once.
		/// </summary>
		public int TotalDownloadNewWorkOrderCount => Progress.Values.Sum(s => s.DownloadNewWorkOrderServerIds.Count);
		public int TotalDownloadUpdatedWorkOrderCount => Progress.Values.Sum(s => s.DownloadUpdatedWorkOrderServerIds.Count);
		public int TotalIssuesCount => Progress.Values.Sum(s => s.IssuesCount);

		public int TotalRemovedCount => Progress.Values.Sum(s => s.RemovedCount);
		public int TotalUploadCount => Progress.Values.Sum(s => s.UploadCount);

		public string BuildFailureText()
		{
			// Formats Failures through NewLineFormattedNotification with the 'E' format specifier.
			return string.Format(new NewLineFormattedNotification(), "{0:E}", Failures);
		}

		public string BuildSummaryText()
		{
			var sb = new StringBuilder();
			// The order of these calls fixes the order of lines in the summary. A record adds a
			// line only when it has counts. FailureTypes, Failures and the other lookup types in
			// Progress are not included.
			this[SyncProgressRecordType.WorkOrders].AppendProgressText(sb);
			this[SyncProgressRecordType.Tasks].AppendProgressText(sb);
			this[SyncProgressRecordType.Spares].AppendProgressText(sb);
			this[SyncProgressRecordType.Labour].AppendProgressText(sb);
			this[SyncProgressRecordType.Documents].AppendProgressText(sb);
			this[SyncProgressRecordType.StaffMembers].AppendProgressText(sb);
			this[SyncProgressRecordType.Templates].AppendProgressText(sb);
			this[SyncProgressRecordType.SystemOptions].AppendProgressText(sb);
			this[SyncProgressRecordType.WorkOrderDowntimes].AppendProgressText(sb);
			return sb.ToString();
		}

		public void Cancel()
		{
			Status = SyncProgressStatus.Cancelled;
		}

		public void Complete()
		{
			Status = SyncProgressStatus.Completed;
		}

		public void Download()
		{
			// A failed pass stays failed: the download after a failed upload does not hide the failure.
			if (!HasFailed)
			{
				Status = SyncProgressStatus.Downloading;
			}
		}

		public void Fail(Notification failures)
		{
			// Failures accumulate across calls through AddRange into the same notification. Status
			// becomes Failed even if Complete was called earlier.
			Status = SyncProgressStatus.Failed;
			Failures.AddRange(failures);
		}

		public void IncrementDownload(SyncProgressRecordType recordType)
		{
			// Adds one to the matching record; the Update methods below add an arbitrary count the
			// same way.
			Progress[recordType].DownloadCount++;
		}

		public void IncrementIssues(SyncProgressRecordType recordType)
		{
			Progress[recordType].IssuesCount++;
		}

		public void IncrementRemoved(SyncProgressRecordType recordType)
		{
			Progress[recordType].RemovedCount++;
		}

		public void IncrementUpload(SyncProgressRecordType recordType)
		{
			Progress[recordType].UploadCount++;
		}

		public void UpdateDownload(SyncProgressRecordType recordType, int count, HashSet<long> updatedWorkOrderServerIds = null, HashSet<long> insertedWorkOrderServerIds = null)
		{
			// The count goes to recordType's record, but the id sets always go to the WorkOrders
			// record, whatever recordType is. Null sets are skipped, and UnionWith ignores ids
			// already present.
			Progress[recordType].DownloadCount += count;
			if (updatedWorkOrderServerIds != null)
			{
				Progress[SyncProgressRecordType.WorkOrders].DownloadUpdatedWorkOrderServerIds.UnionWith(updatedWorkOrderServerIds);
			}
			if (insertedWorkOrderServerIds != null)
			{
				Progress[SyncProgressRecordType.WorkOrders].DownloadNewWorkOrderServerIds.UnionWith(insertedWorkOrderServerIds);
			}
		}

		public void UpdateIssues(SyncProgressRecordType recordType, int count)
		{
			Progress[recordType].IssuesCount += count;
		}

		public void UpdateRemoved(SyncProgressRecordType recordType, int count)
		{
			Progress[recordType].RemovedCount += count;
		}

		public void UpdateUpload(SyncProgressRecordType recordType, int count)
		{
			Progress[recordType].UploadCount += count;
		}

		public void Upload()
		{
			// Unlike Download, this sets Uploading unconditionally, so it also overwrites Failed
			// or Cancelled.
			Status = SyncProgressStatus.Uploading;
		}

		private int TotalUpdateCount => TotalDownloadCount + TotalUploadCount;
		/// <summary>
		/// Holds one record for each of 18 types, created once per SyncResult. No code here adds or
		/// removes keys, so indexing with any other type throws.
		/// </summary>
		private Dictionary<SyncProgressRecordType, SyncProgressRecord> Progress { get; } = new Dictionary<SyncProgressRecordType, SyncProgressRecord>
		{
			{ SyncProgressRecordType.WorkOrders, new SyncProgressRecord(SyncProgressRecordType.WorkOrders) },
			{ SyncProgressRecordType.Spares, new SyncProgressRecord(SyncProgressRecordType.Spares) },
			{ SyncProgressRecordType.Tasks, new SyncProgressRecord(SyncProgressRecordType.Tasks) },
			{ SyncProgressRecordType.Documents, new SyncProgressRecord(SyncProgressRecordType.Documents) },
			{ SyncProgressRecordType.StaffMembers, new SyncProgressRecord(SyncProgressRecordType.StaffMembers) },
			{ SyncProgressRecordType.Labour, new SyncProgressRecord(SyncProgressRecordType.Labour) },
			{ SyncProgressRecordType.SystemOptions, new SyncProgressRecord(SyncProgressRecordType.SystemOptions) },
			{ SyncProgressRecordType.Templates, new SyncProgressRecord(SyncProgressRecordType.Templates) },
			{ SyncProgressRecordType.FailureTypes, new SyncProgressRecord(SyncProgressRecordType.FailureTypes) },
			{ SyncProgressRecordType.Failures, new SyncProgressRecord(SyncProgressRecordType.Failures) },
			{ SyncProgressRecordType.RepairTypes, new SyncProgressRecord(SyncProgressRecordType.RepairTypes) },
			{ SyncProgressRecordType.RootCauses, new SyncProgressRecord(SyncProgressRecordType.RootCauses) },
			{ SyncProgressRecordType.WorkOrderPreconfiguredReasons, new SyncProgressRecord(SyncProgressRecordType.WorkOrderPreconfiguredReasons) },
			{ SyncProgressRecordType.TypesOfWork, new SyncProgressRecord(SyncProgressRecordType.TypesOfWork) },
			{ SyncProgressRecordType.SystemOptionsApplicableWorkOrderStatuses, new SyncProgressRecord(SyncProgressRecordType.SystemOptionsApplicableWorkOrderStatuses) },
			{ SyncProgressRecordType.MobileProfile, new SyncProgressRecord(SyncProgressRecordType.MobileProfile) },
			{ SyncProgressRecordType.WorkOrderDowntimes, new SyncProgressRecord(SyncProgressRecordType.WorkOrderDowntimes) },
			{ SyncProgressRecordType.TimeLossReasons, new SyncProgressRecord(SyncProgressRecordType.TimeLossReasons) },
		};
		private static string PrefixedCount(int count, bool isEmpty)
		{
			return $"{(isEmpty ? "" : ", ")}{count}";
		}
	}
}
