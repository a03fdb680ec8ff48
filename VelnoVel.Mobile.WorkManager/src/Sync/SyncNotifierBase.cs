using System;
using System.Collections.Generic;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Events;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	/// <summary>
	/// Wraps an ISyncResult, forwarding counts and state changes to it and throttling progress
	/// alerts with a countdown.
	/// </summary>
	public abstract class SyncNotifierBase : ISyncNotifier, ISyncResult
	{
		/// <summary>
		/// Starting the countdown at -1 makes the first counted change trigger an alert at once
		/// when no interval is set.
		/// </summary>
		private const int ShowFirstProgressNotification = -1;

		protected SyncNotifierBase()
		{
			UserDismissedProgress = false;
		}

		/// <summary>Gets or sets the notify progress count</summary>
		public int? NotifyProgressInterval
		{
			get;
			set;
		}

		/// <summary>Gets the total sync running time</summary>
		public TimeSpan? RunningTime
		{
			get
			{
				if (Stopwatch != null)
				{
					return TimeSpan.FromMilliseconds(Stopwatch.ElapsedMilliseconds);
				}

				return null;
			}
		}

		/// <summary>Dismisses the current progress</summary>
		public virtual void Dismiss()
		{
			UserDismissedProgress = true;
		}

		/// <summary>Initializes the progress query</summary>
		public virtual void Start(ISyncResult syncResult)
		{
			SyncResult = syncResult;

			// With an interval of 50 the first alert comes after 50 counted records; without one,
			// after the first record.
			NotifyProgressCountdown = NotifyProgressInterval ?? ShowFirstProgressNotification;

			// A new pass clears any earlier dismissal so the user sees progress again.
			UserDismissedProgress = false;

			Stopwatch = Platform.Timer.CreateStopWatch();
			Stopwatch.Start();
		}

		/// <summary>Gets the completed text</summary>
		/// <returns>Completed text</returns>
		public string CompletedText
		{
			// Every forwarding member needs Start to have set the result first.
			get
			{
				return SyncResult.CompletedText;
			}
		}

		/// <summary>Gets failures</summary>
		public Notification Failures
		{
			get
			{
				return SyncResult.Failures;
			}
		}

		/// <summary>Indicates whether progress has failed</summary>
		public bool HasFailed
		{
			get
			{
				return SyncResult.HasFailed;
			}
		}

		/// <summary>Indicates whether progress is cancelled</summary>
		public bool IsCancelled
		{
			get
			{
				return SyncResult.IsCancelled;
			}
		}

		/// <summary>Indicates whether progress is running</summary>
		public bool IsRunning
		{
			get
			{
				return SyncResult.IsRunning;
			}
		}

		/// <summary>Gets the progress text</summary>
		public string ProgressText
		{
			get
			{
				return SyncResult.ProgressText;
			}
		}

		/// <summary>Status of the current progress</summary>
		public SyncProgressStatus Status
		{
			get
			{
				return SyncResult.Status;
			}
		}

		/// <summary>Gets total to download count</summary>
		public int TotalCount
		{
			get
			{
				return SyncResult.TotalCount;
			}
		}

		/// <summary>Gets total download count</summary>
		public int TotalDownloadCount
		{
			get
			{
				return SyncResult.TotalDownloadCount;
			}
		}

		/// <summary>Gets total download new work work order count</summary>
		public int TotalDownloadNewWorkOrderCount
		{
			get
			{
				return SyncResult.TotalDownloadNewWorkOrderCount;
			}
		}

		/// <summary>Gets total download updated work work order count</summary>
		public int TotalDownloadUpdatedWorkOrderCount
		{
			get
			{
				return SyncResult.TotalDownloadUpdatedWorkOrderCount;
			}
		}

		/// <summary>Gets total issues count</summary>
		public int TotalIssuesCount
		{
			get
			{
				return SyncResult.TotalIssuesCount;
			}
		}

		/// <summary>Gets total removed count</summary>
		public int TotalRemovedCount
		{
			get
			{
				return SyncResult.TotalRemovedCount;
			}
		}

		/// <summary>Gets total upload count</summary>
		public int TotalUploadCount
		{
			get
			{
				return SyncResult.TotalUploadCount;
			}
		}

		/// <summary>Gets the sync progress record count by type</summary>
		/// <param name="recordType">The record type to get count for</param>
		/// <returns>The sync progress record</returns>
		public SyncProgressRecord this[SyncProgressRecordType recordType]
		{
			get
			{
				return SyncResult[recordType];
			}
		}

		public string BuildFailureText()
		{
			return SyncResult.BuildFailureText();
		}

		public string BuildSummaryText()
		{
			return SyncResult.BuildSummaryText();
		}

		/// <summary>Cancel the progress</summary>
		public virtual void Cancel()
		{
			// The stopwatch is stopped on cancel, complete and fail so the running time freezes at
			// the end of the pass.
			Stopwatch?.Stop();

			SyncResult.Cancel();

			PublishStatusChange();
		}

		/// <summary>Mark the process as complete</summary>
		public virtual void Complete()
		{
			Stopwatch?.Stop();

			SyncResult.Complete();

			PublishStatusChange();
		}

		/// <summary>Started download</summary>
		public virtual void Download()
		{
			SyncResult.Download();

			PublishStatusChange();
		}

		/// <summary>Mark the process as failed</summary>
		/// <param name="failures">The process failure notification</param>
		public virtual void Fail(Notification failures)
		{
			Stopwatch?.Stop();

			SyncResult.Fail(failures);

			PublishStatusChange();
		}

		/// <summary>Increments the progress for download record type</summary>
		/// <param name="recordType">The record type to update</param>
		public void IncrementDownload(SyncProgressRecordType recordType)
		{
			SyncResult.IncrementDownload(recordType);

			NotifyProgressCountdown--;

			NotifyProgress(recordType);
		}

		/// <summary>Increments the progress for issues record type</summary>
		/// <param name="recordType">The record type to update</param>
		public void IncrementIssues(SyncProgressRecordType recordType)
		{
			SyncResult.IncrementIssues(recordType);

			NotifyProgressCountdown--;

			NotifyProgress(recordType);
		}

		/// <summary>Increments the progress for removed record type</summary>
		/// <param name="recordType">The record type to update</param>
		public void IncrementRemoved(SyncProgressRecordType recordType)
		{
			SyncResult.IncrementRemoved(recordType);

			NotifyProgressCountdown--;

			NotifyProgress(recordType);
		}

		/// <summary>Increments the progress for upload record type</summary>
		/// <param name="recordType">The record type to update</param>
		public void IncrementUpload(SyncProgressRecordType recordType)
		{
			SyncResult.IncrementUpload(recordType);

			NotifyProgressCountdown--;

			NotifyProgress(recordType);
		}

		/// <summary>Updates the progress for download record type</summary>
		/// <param name="recordType">The record type to update</param>
		/// <param name="count">The amount to increment the count by</param>
		public void UpdateDownload(SyncProgressRecordType recordType, int count, HashSet<long> updatedWorkOrderServerIds = null, HashSet<long> insertedWorkOrderServerIds = null)
		{
			SyncResult.UpdateDownload(recordType, count, updatedWorkOrderServerIds, insertedWorkOrderServerIds);

			// Bulk updates reduce the countdown by the whole count, so one large batch can make
			// the countdown negative and still fires only one alert.
			NotifyProgressCountdown -= count;

			NotifyProgress(recordType);
		}

		/// <summary>Updates the progress for issues record type</summary>
		/// <param name="recordType">The record type to update</param>
		/// <param name="count">The amount to increment the count by</param>
		public void UpdateIssues(SyncProgressRecordType recordType, int count)
		{
			SyncResult.UpdateIssues(recordType, count);

			NotifyProgressCountdown -= count;

			NotifyProgress(recordType);
		}
		/// <summary>Updates the progress for removed record type</summary>
		/// <param name="recordType">The record type to update</param>
		/// <param name="count">The amount to increment the count by</param>
		public void UpdateRemoved(SyncProgressRecordType recordType, int count)
		{
			SyncResult.UpdateRemoved(recordType, count);

			NotifyProgressCountdown -= count;

			NotifyProgress(recordType);
		}

		/// <summary>Updates the progress for upload record type</summary>
		/// <param name="recordType">The record type to update</param>
		/// <param name="count">The amount to increment the count by</param>
		public void UpdateUpload(SyncProgressRecordType recordType, int count)
		{
			SyncResult.UpdateUpload(recordType, count);

			NotifyProgressCountdown -= count;

			NotifyProgress(recordType);
		}

		/// <summary>Started Upload</summary>
		public virtual void Upload()
		{
			SyncResult.Upload();

			PublishStatusChange();
		}

		protected IAppSettings Settings
		{
			get
			{
				return Mxp.App.Settings.Cast<IAppSettings>();
			}
		}

		protected ISyncResult SyncResult
		{
			get;
			set;
		}

		protected bool UserDismissedProgress
		{
			get;
			private set;
		}

		private bool CanNotifyProgress
		{
			get
			{
				// Progress is shown only after the countdown reaches zero or below and only while
				// the user has not dismissed it.
				return !UserDismissedProgress
						&& NotifyProgressCountdown <= 0;
			}
		}

		private int NotifyProgressCountdown
		{
			get;
			set;
		}

		private IPortableStopWatch Stopwatch
		{
			get;
			set;
		}

		/// <summary>Redisplays the message queue</summary>
		public abstract void Refresh();

		/// <summary>Publish the status change</summary>
		protected virtual void PublishStatusChange()
		{
			if (SyncResult != null)
			{
				Messenger.Publish(new SyncProgressEvent(this, new SyncProgressPayload(SyncResult)));
			}
			else
			{
				Logger.Warn("SyncNotifier: Cannot publish SyncProgressEvent as SyncResult == null");
			}
		}

		/// <summary>Notifies the user of sync progress</summary>
		/// <param name="recordType">The record type being updated</param>
		protected void NotifyProgress(SyncProgressRecordType recordType)
		{
			if (CanNotifyProgress)
			{
				PublishStatusChange();

				ShowProgressAlert();

				// Without an interval the countdown is reset to int.MaxValue, so after the first
				// alert no more come during that pass.
				NotifyProgressCountdown = NotifyProgressInterval ?? int.MaxValue;
			}
		}

		/// <summary>Shows a background alert for progress</summary>
		protected abstract void ShowProgressAlert();
	}
}
