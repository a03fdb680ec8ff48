using System;
using System.Collections.Generic;
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Sync
{
    /// <summary>
    /// Defines a sync result object which provides properties and methods
    /// to manage elements relating to the progress of a sync operation
    /// as well as the completion status.
    /// </summary>
    public interface ISyncResult
    {
        /// <summary>
        /// Gets a value indicating whether this sync result is sync running.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        bool IsRunning { get; }

        /// <summary>
        /// Gets a value indicating whether the sync operation was cancelled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is cancelled; otherwise, <c>false</c>.
        /// </value>
        bool IsCancelled { get; }

        /// <summary>
        /// Gets the completed text.
        /// </summary>
        /// <value>
        /// The complete text.
        /// </value>        
        string CompletedText { get; }

        /// <summary>
        /// Gets the progress text.
        /// </summary>
        /// <value>
        /// The progress text.
        /// </value>  
        string ProgressText { get; }

        /// <summary>
        /// Gets the failures.
        /// </summary>
        /// <value>
        /// The failures.
        /// </value>
        Notification Failures { get; }

        /// <summary>
        /// Gets the current status.
        /// </summary>
        /// <value>
        /// The current status. 
        /// </value>
        SyncProgressStatus Status { get; }

        /// <summary>
        /// Gets a value indicating whether this sync result is failure.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has failed; otherwise, <c>false</c>.
        /// </value>
        bool HasFailed { get; }

        /// <summary>
        /// Gets the total upload count.
        /// </summary>
        /// <value>
        /// The total upload count.
        /// </value>
        int TotalUploadCount { get; }

        /// <summary>
        /// Gets the total download count.
        /// </summary>
        /// <value>
        /// The total download count.
        /// </value>
        int TotalDownloadCount { get; }

        /// <summary>
        /// Gets the total download new work order count.
        /// </summary>
        /// <value>
        /// The total download new work order count.
        /// </value>
        int TotalDownloadNewWorkOrderCount { get; }

        /// <summary>
        /// Gets the total download updated work order count.
        /// </summary>
        /// <value>
        /// The total download updated work order count.
        /// </value>
        int TotalDownloadUpdatedWorkOrderCount { get; }

        /// <summary>
        /// Gets the total issues count.
        /// </summary>
        /// <value>
        /// The total issues count.
        /// </value>
        int TotalIssuesCount { get; }

        /// <summary>
        /// Gets the total removed count.
        /// </summary>
        /// <value>
        /// The total removed count.
        /// </value>
        int TotalRemovedCount { get; }

        /// <summary>
        /// Gets the total count.
        /// </summary>
        /// <value>
        /// The total count.
        /// </value>
        int TotalCount { get; }

        /// <summary>
        /// Gets the <see cref="VelnoVel.Mobile.WorkManager.Sync.SyncProgressRecord"/> with the specified record type.
        /// </summary>
        /// <value>
        /// A <see cref="VelnoVel.Mobile.WorkManager.Sync.SyncProgressRecord"/> object
        /// containing information about a particular record type progress.
        /// </value>
        /// <param name="recordType">Type of the record.</param>
        SyncProgressRecord this[SyncProgressRecordType recordType] { get; }

        /// <summary>
        /// Builds summary text.
        /// </summary>
        /// <returns></returns>
        string BuildSummaryText();

        /// <summary>
        /// Builds the failure text.
        /// </summary>
        /// <returns></returns>
        string BuildFailureText();

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Completes this instance.
        /// </summary>
        void Complete();

        /// <summary>
        /// Fails the specified failures.
        /// </summary>
        /// <param name="failures">The failures.</param>
        void Fail(Notification failures);

        /// <summary>
        /// Downloads this instance.
        /// </summary>
        void Download();

        /// <summary>
        /// Uploads this instance.
        /// </summary>
        void Upload();

        /// <summary>
        /// Increments the upload count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        void IncrementUpload(SyncProgressRecordType recordType);

        /// <summary>
        /// Increments the download count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        void IncrementDownload(SyncProgressRecordType recordType);

        /// <summary>
        /// Increments the issues count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        void IncrementIssues(SyncProgressRecordType recordType);

        /// <summary>
        /// Increments the removed count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        void IncrementRemoved(SyncProgressRecordType recordType);

        /// <summary>
        /// Updates the upload count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        /// <param name="count">The count.</param>
        void UpdateUpload(SyncProgressRecordType recordType, int count);

        /// <summary>
        /// Updates the download count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        /// <param name="count">The count.</param>
        /// <param name="updatedWorkOrderServerIds">The updated work order server ids to increment the update counter for.</param>
        /// <param name="insertedWorkOrderServerIds">The inserted work order server ids to increment the insert counter for.</param>
        void UpdateDownload(SyncProgressRecordType recordType, int count, HashSet<long> updatedWorkOrderServerIds = null, HashSet<long> insertedWorkOrderServerIds = null);

        /// <summary>
        /// Updates the issues count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        /// <param name="count">The count.</param>
        void UpdateIssues(SyncProgressRecordType recordType, int count);

        /// <summary>
        /// Updates the removed count for the record type specified.
        /// </summary>
        /// <param name="recordType">Type of the record.</param>
        /// <param name="count">The count.</param>
        void UpdateRemoved(SyncProgressRecordType recordType, int count);
    }
}
