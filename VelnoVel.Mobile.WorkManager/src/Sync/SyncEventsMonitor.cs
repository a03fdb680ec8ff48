/*
 * Turns local data-change messages into background sync requests. Initialize subscribes handlers
 * for work orders, tasks, labour, spare updates, spare deletions and documents, and keeps each
 * subscription token so Dispose can unsubscribe the same handlers. Every handler ignores changes
 * that came from the server, so only local edits schedule a sync. Each request goes through the
 * sync manager with the SyncDelayInMinutes value.
 */
using System;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class SyncEventsMonitor : ISyncEventsMonitor
	{
		public const int ImmediateSyncDelay = 0;
		public const int SyncDelayInMinutes = 1;
		private readonly IBackgroundSyncManager _syncManager;
		private MvxSubscriptionToken _workOrderDocumentsUpdatedToken;
		private MvxSubscriptionToken _workOrdersUpdatedToken;
		private MvxSubscriptionToken _workTaskLabourUpdatedToken;
		private MvxSubscriptionToken _workTaskUpdatedToken;
		private MvxSubscriptionToken _workTaskSparesUpdatedToken;
		private MvxSubscriptionToken _workTaskSpareDeletedToken;

		public SyncEventsMonitor(IBackgroundSyncManager syncManager)
		{
			_syncManager = syncManager;
		}

		public void Dispose()
		{
			Mxp.Logger.Info($"SyncEventsMonitor: Disposing...");
			Mxp.Messenger.Unsubscribe<WorkOrdersUpdatedEvent>(_workOrdersUpdatedToken);
			Mxp.Messenger.Unsubscribe<WorkTasksUpdatedEvent>(_workTaskUpdatedToken);
			Mxp.Messenger.Unsubscribe<WorkTaskLabourUpdatedEvent>(_workTaskLabourUpdatedToken);
			Mxp.Messenger.Unsubscribe<WorkTaskSparesUpdatedEvent>(_workTaskSparesUpdatedToken);
			Mxp.Messenger.Unsubscribe<DocumentsUpdatedEvent>(_workOrderDocumentsUpdatedToken);
			Mxp.Messenger.Unsubscribe<WorkTaskSparesDeletedEvent>(_workTaskSpareDeletedToken);
		}

		public void Initialize()
		{
			Mxp.Logger.Info($"SyncEventsMonitor: Initialising...");
			_workOrdersUpdatedToken = Mxp.Messenger.Subscribe<WorkOrdersUpdatedEvent>(OnWorkOrderCacheUpdated);
			_workTaskUpdatedToken = Mxp.Messenger.Subscribe<WorkTasksUpdatedEvent>(OnWorkTaskCacheUpdated);
			_workTaskLabourUpdatedToken = Mxp.Messenger.Subscribe<WorkTaskLabourUpdatedEvent>(OnWorkTaskLabourCacheUpdated);
			// Document events are the only subscription delivered on the main thread. The others
			// use the messenger's default delivery.
			_workOrderDocumentsUpdatedToken = Mxp.Messenger.SubscribeOnMainThread<DocumentsUpdatedEvent>(OnDocumentsUpdated);
			_workTaskSparesUpdatedToken = Mxp.Messenger.Subscribe<WorkTaskSparesUpdatedEvent>(OnWorkTaskSpareCacheUpdated);
			_workTaskSpareDeletedToken = Mxp.Messenger.Subscribe<WorkTaskSparesDeletedEvent>(OnWorkTaskSparesDeletedEvent);
		}

		private void OnDocumentsUpdated(DocumentsUpdatedEvent @event)
		{
			// Server-originated updates are skipped so that only local edits request a sync.
			// Unlike the collection handlers, a document update with no records still requests
			// one.
			if (@event.Args.UpdateFromServer)
				return;

			Mxp.Logger.Debug("SyncEventsMonitor: Requesting sync after Documents updated.");
			RequestToSyncNow(SyncDelayInMinutes);
		}

		private void OnWorkTaskSpareCacheUpdated(WorkTaskSparesUpdatedEvent @event)
		{
			OnModelCollectionUpdatedEvent(@event.Args);
		}

		private void OnWorkTaskSparesDeletedEvent(WorkTaskSparesDeletedEvent @event)
		{
			OnModelCollectionUpdatedEvent(@event.Args);
		}

		/// <summary>
		/// Shared by the five collection handlers: a sync is requested only when the update is
		/// local and carries at least one record. For example, a local WorkTasksUpdatedEvent with
		/// two records schedules a sync, while one with null or zero records does nothing.
		/// </summary>
		private void OnModelCollectionUpdatedEvent<T>(CollectionUpdatedEventArgs<T> args)
		{
			if (args.UpdateFromServer)
				return;

			if (args.Records == null || args.Records.Count == 0)
				return;

			Mxp.Logger.Debug("SyncEventsMonitor: Requesting Sync after model cache updated for T.");
			RequestToSyncNow(SyncDelayInMinutes);
		}

		private void OnWorkOrderCacheUpdated(WorkOrdersUpdatedEvent @event)
		{
			OnModelCollectionUpdatedEvent(@event.Args);
		}

		private void OnWorkTaskCacheUpdated(WorkTasksUpdatedEvent @event)
		{
			OnModelCollectionUpdatedEvent(@event.Args);
		}

		private void OnWorkTaskLabourCacheUpdated(WorkTaskLabourUpdatedEvent @event)
		{
			OnModelCollectionUpdatedEvent(@event.Args);
		}

		/// <summary>
		/// Each call builds a new SyncOptions from the delay and hands it to the sync manager.
		/// Every caller here passes SyncDelayInMinutes, which is 1.
		/// </summary>
		private void RequestToSyncNow(int syncDelayInMinutes)
		{
			_syncManager.ScheduleBackgroundSync(new SyncOptions(syncDelayInMinutes));
		}

	}
}
