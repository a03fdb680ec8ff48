/*
 * Saves a batch of downloaded work order downtime records into the offline database by overriding
 * the hooks of its download-saving base class. All per-run state sits in one ExecutionContext,
 * whose DowntimeDataToPersist and MobileData are the private types below and are cast back in
 * every override. Records whose server id already maps to a stored mobile id become updates with
 * that id set. The others become inserts, linked to their parent work order's mobile id and given
 * ids after a re-read. Time loss reasons not yet stored are collected and inserted, and downtimes
 * point at them by mobile id; afterwards their download errors are cleared and an update event is
 * published.
 */
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
	public class SaveWorkOrderDowntimesDownloadsCommand : SaveDownloadsWithReferencesCommandBase<WorkOrderDowntime>, ISaveWorkOrderDowntimesDownloadsCommand
	{
		private readonly ISyncWorkOrderDowntimeDownloadsRepository _downtimesDownloadsRepository;
		private readonly IWorkOrderErrorsRepository _errorsRepository;

		public SaveWorkOrderDowntimesDownloadsCommand(
			IDbStore dbStore,
			IOfflineStore offlineStore)
			: base(dbStore, offlineStore)
		{
			_downtimesDownloadsRepository = offlineStore.SyncWorkOrderDowntimesDownloads;
			_errorsRepository = offlineStore.Errors;
		}

		/// <summary>
		/// Hides the base ExecuteAsync with new so that the context is built from the private
		/// DowntimeDataToPersist and MobileData types, which every cast in the overrides below
		/// requires.
		/// </summary>
		public new async Task<ApplicationCommandResult> ExecuteAsync(SaveDownloadsContext<WorkOrderDowntime> context)
		{
			var downtimeExecutionContext = new ExecutionContext<WorkOrderDowntime>(
					new DowntimeDataToPersist(),
					new MobileData()
				);

			return await ExecuteAsync(context, downtimeExecutionContext);
		}

		/// <summary>
		/// Clears download errors for every mobile id in DowntimeMobileIds, then publishes all
		/// server records, not only the changed ones, in one event.
		/// </summary>
		protected override void CleanupAndPublish(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			var mobileData = (MobileData)executionContext.MobileData;
			var mobileIds = mobileData.DowntimeMobileIds.Select(x => x.Value);
			_errorsRepository.ClearWorkOrderDownloadErrors(connection, mobileIds);

			Messenger.Publish(new WorkOrderDowntimesUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkOrderDowntime>(executionContext.ServerRecords, true)));
		}

		protected override void FetchPreExistingReferenceData(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			var mobileData = (MobileData)executionContext.MobileData;

			mobileData.TimeLossReasons =
				ReferenceDataRepository.FetchReferenceDataByServerId<TimeLossReason>(connection, executionContext.UserProfileConnectionId);
		}

		/// <summary>
		/// Splits server records by whether their ServerId is already in DowntimeMobileIds; each
		/// record must have a ServerId because Value is read directly. Example: with map {501 →
		/// 12}, record 501 gets Id 12 and goes to MasterUpdates, while record 502 goes to
		/// MasterInserts.
		/// </summary>
		protected override void FindHeadersToSave(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			foreach (var record in executionContext.ServerRecords)
			{
				int mobileId;
				if (((MobileData)executionContext.MobileData).DowntimeMobileIds.TryGetValue(record.ServerId.Value, out mobileId))
				{
					record.Id = mobileId;
					executionContext.DataToPersist.MasterUpdates.Add(record);
				}
				else
				{
					executionContext.DataToPersist.MasterInserts.Add(record);
					// Only inserts receive the connection id here; updates keep whatever the
					// downloaded record carried.
					record.UserProfileConnectionId = executionContext.UserProfileConnectionId;
				}
			}

			var workOrderParentServerIds = executionContext.DataToPersist.MasterInserts.Select(x => x.ParentServerId.Value);
			var workOrders = _downtimesDownloadsRepository
				.FetchWorkOrderIds(connection, executionContext.UserProfileConnectionId, workOrderParentServerIds.ToList());

			foreach (var zone in executionContext.DataToPersist.MasterInserts)
			{
				// Indexing throws KeyNotFoundException if a parent work order was not found in the
				// store, so parents must be saved before their downtimes.
				zone.ParentId = workOrders[zone.ParentServerId.Value].WorkOrderMobileId;
			}
		}

		protected override void FindReferenceDataToSave(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			var toPersist = (DowntimeDataToPersist)executionContext.DataToPersist;
			var mobileData = (MobileData)executionContext.MobileData;

			toPersist.TimeLossReasons = FindReferenceDataToPersist(
				executionContext, mobileData.TimeLossReasons);
		}

		protected override void Initialise(SaveDownloadsContext<WorkOrderDowntime> context,
		                                   ExecutionContext<WorkOrderDowntime> executionContext)
		{
			base.Initialise(context, executionContext);

			// Guarantees that ParentServerId.Value in FindHeadersToSave cannot fail partway
			// through a save.
			Check.Assert(context.DownloadedRecords.All(x => x.ParentServerId.HasValue),
						 () => "ParentServerId must be set on downloaded downtime records.");
		}

		protected override void InsertHeaderRecords(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{

			// With no inserts, neither the repository nor the id re-read is called.
			if (executionContext.DataToPersist.MasterInserts.Count <= 0)
			{
				return;
			}

			// Insert the non-existent downtimes
			_downtimesDownloadsRepository.InsertDownloadedDowntimes(connection, executionContext.DataToPersist.MasterInserts);

			// Re-reads the id map after the insert so the new rows appear in it. Example:
			// inserting server id 502 yields an entry {502 → 13}, and the loop below sets that
			// record's Id to 13.
			RefreshHeaderRecords(executionContext, connection);

			foreach (var item in executionContext.DataToPersist.MasterInserts)
			{
				item.Id = ((MobileData)executionContext.MobileData).DowntimeMobileIds[item.ServerId.Value];
			}
		}

		protected override void InsertReferenceData(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			var toPersist = (DowntimeDataToPersist)executionContext.DataToPersist;
			var mobileData = (MobileData)executionContext.MobileData;

			InsertReferenceData(
				executionContext,
				connection,
				toPersist.TimeLossReasons,
				mobileData.TimeLossReasons
			);
		}

		/// <summary>
		/// Replaces the whole map with the stored ids of all current server records; records not
		/// yet stored are simply absent.
		/// </summary>
		protected override void RefreshHeaderRecords(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			var downtimeIds = _downtimesDownloadsRepository
				.FetchExistingDowntimesIds(
					connection,
					executionContext.UserProfileConnectionId,
					executionContext.ServerRecords.Select(x => x.ServerId.Value).ToList());

			((MobileData)executionContext.MobileData).DowntimeMobileIds = downtimeIds;
		}

		protected override void SetHeaderReferences(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			var mobileData = (MobileData)executionContext.MobileData;

			// Records without a time loss reason are skipped; each remaining reason must already
			// be in mobileData.TimeLossReasons or the indexer throws.
			foreach (var record in executionContext.ServerRecords.Where(x => x.TimeLossReasonServerId != null))
			{
				record.TimeLossReasonId = mobileData.TimeLossReasons[record.TimeLossReasonServerId.Value].Id;
			}
		}

		protected override void UpdateHeaderRecords(ExecutionContext<WorkOrderDowntime> executionContext, IDbConnection connection)
		{
			_downtimesDownloadsRepository
				.UpdateDownloadedDowntimes(connection, executionContext.UserProfileConnectionId, executionContext.DataToPersist.MasterUpdates);
		}

		/// <summary>
		/// Builds the reference records still missing from the store, keyed by server id. A record
		/// whose model is null or already stored is skipped. Duplicates collapse to one entry: two
		/// downtimes both naming reason 7 produce a single entry for 7, with the later record's
		/// model kept.
		/// </summary>
		private Dictionary<long, T> FindReferenceDataToPersist<T>(
			ExecutionContext<WorkOrderDowntime> executionContext,
			Dictionary<long, T> existingReferenceRecords
			)
			where T : class, IReferenceModel, new()
		{
			var toPersist = new Dictionary<long, T>();

			foreach (var record in executionContext.ServerRecords)
			{
				var model = record.AsReferenceModel<WorkOrderDowntime, T>();

				if (model == null || existingReferenceRecords.ContainsKey(model.ServerId))
				{
					continue;
				}

				toPersist[model.ServerId] = model;
				model.UserProfileConnectionId = executionContext.UserProfileConnectionId;
			}

			return toPersist;
		}

		/// <summary>
		/// Adds the time loss reasons to insert to the base persistence lists.
		/// </summary>
		private class DowntimeDataToPersist : DataToPersist<WorkOrderDowntime>
		{
			public Dictionary<long, TimeLossReason> TimeLossReasons { get; set; }
		}


		/// <summary>
		/// DowntimeMobileIds maps downtime server id to mobile id; TimeLossReasons maps reason
		/// server id to its stored record.
		/// </summary>
		private class MobileData
		{
			public Dictionary<long, int> DowntimeMobileIds { get; set; }
			public Dictionary<long, TimeLossReason> TimeLossReasons { get; set; }
		}
	}
}
