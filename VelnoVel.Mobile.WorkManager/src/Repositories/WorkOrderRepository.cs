/*
 * Keeps work orders in the local SQLite store for offline use. Each one has a base WorkOrders row,
 * a WorkOrderOfflineState row holding locally edited values, and change-log entries that queue
 * each action for upload. Status actions (Read, Start, Pause, Resume, Stop, Submit, SignOff) run
 * SaveMobileStatus inside RunWorkOrderRepositoryTaskAsync, which opens a transaction, commits or
 * rolls back on the Notification's validity and then republishes the work order.
 * ConfirmWorkOrderUpload runs the other way: it writes server-confirmed values into WorkOrders,
 * drops offline state once no queued entries remain, and clears upload errors. RaiseUpdatedEvent
 * is shared by most writers: it evicts the cached copy, re-reads the work order on the same
 * connection and publishes it.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using VelnoVel.Mobile.WorkManager.Resources;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
	/// <summary>
	/// Connections, DbStore and RunRepositoryTaskAsync come from RepositoryBase. Methods taking an
	/// IDbConnection run inside the caller's connection and transaction and never open their own.
	/// </summary>
	public class WorkOrderRepository :
		RepositoryBase,
		IWorkOrderRepository
	{
		/// <summary>
		/// Work order cache keyed by ResolveKey(id). In this class only FetchWorkOrdersAsync adds
		/// entries, FetchWorkOrderAsync reads them, and RaiseUpdatedEvent removes them.
		/// </summary>
		private readonly IOfflineCache _cache;

		/// <summary>
		/// Queue of offline changes. ConfirmWorkOrderUpload asks it whether entries remain before
		/// deleting offline state, and SaveMobileStatus and SaveOfflineWorkOrder append to it.
		/// </summary>
		private readonly IChangeLogRepository _changeLogRepository;

		private readonly IDocumentsRepository _documentsRepository;

		private readonly IWorkOrderErrorsRepository _workOrderErrorsRepository;

		/// <summary>
		/// Builds the INSERT for reference rows that MergeReferenceData creates when a server id
		/// has no local row yet.
		/// </summary>
		private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();

		/// <summary>
		/// Supplies work order SELECT text and INSERT/UPDATE results whose Statement and Parameters
		/// are handed straight to Execute.
		/// </summary>
		private readonly WorkOrderSqlBuilder _sqlBuilder = new WorkOrderSqlBuilder();

		public WorkOrderRepository(
			IDbStore dbStore,
			IChangeLogRepository changeLogRepository,
			IDocumentsRepository documentsRepository,
			IWorkOrderErrorsRepository workOrderErrorsRepository,
			IOfflineCache cache)
			: base(dbStore)
		{
			this._changeLogRepository = changeLogRepository;
			this._documentsRepository = documentsRepository;
			this._workOrderErrorsRepository = workOrderErrorsRepository;
			this._cache = cache;
		}

		/// <summary>
		/// Overwrites only the six asset columns of the existing offline state row. If no row
		/// exists for workOrderId, the UPDATE matches nothing and no row is created. No change-log
		/// entry is written here.
		/// </summary>
		public async Task<Notification> ChangeOfflineWorkOrderAssetAsync(int workOrderId, Asset assetChanges)
		{
			const string logMessage = "Work Order Repository: Change Offline WorkOrder Asset";

			return await this.RunRepositoryTaskAsync(
				(IDbConnection connection) =>
				{
					Logger.Debug("Work Order Repository:  Changing Asset on WorkOrder: {0}, ServerUpdate: false", workOrderId);

					// Runs the update inside a savepoint. RaiseUpdatedEvent then evicts the cached
					// copy and publishes the work order as read back on this same connection.
					var transactionPointForUpdate = connection.SaveTransactionPoint();

					connection.Execute(@"
               UPDATE WorkOrderOfflineState
                SET  
                    ServerAssetId = ?,
                    AssetCode = ?,
                    AssetDescription = ?,
                    AssetBarcode = ?,
                    AssetSerialNumber = ?,
                    AssetLookupFreeText = ?

                WHERE
                     (WorkOrderId = ?)
                ",
                    assetChanges.ServerId,
                    assetChanges.Code,
                    assetChanges.Description,
                    assetChanges.Barcode,
                    assetChanges.SerialNumber,
                    assetChanges.FreeText,
                    workOrderId);

					connection.Release(transactionPointForUpdate);
					this.RaiseUpdatedEvent(connection, workOrderId);
				},
				logMessage);
		}

		/// <summary>
		/// Writes the outcome of one uploaded change back into the base row. It runs on the
		/// caller's connection and transaction. removeWorkOrder is only consulted for Create
		/// entries. The return value is the result of deleting upload errors, except for a deleted
		/// Create, which returns success early.
		/// </summary>
		public Notification ConfirmWorkOrderUpload(
			IDbConnection connection,
			int userProfileConnectionId,
			WorkOrderChangeLogEntry entry,
			WorkOrder uploadedWorkOrder,
			bool removeWorkOrder)
		{
			// The message is passed as a delegate, so it is only built when the assertion trips.
			Check.Assert(
				entry.Change.IsWorkOrderRecordChange(),
				() => "Can only confirm work order uploads for work order changes");

			// If this is a change of type Create and the Work Order is mine then there is nothing to do as Work Order has been
			// created in the backend - we just need to update the ServerId, ServerAssetId, 
			// AssetCode and AssetDescription
			switch (entry.Change)
			{
				case ChangeType.Create:
					// Work order should be removed if it's no longer in my work orders. It could also 
					// have been removed if it is not claimable for task assignments
					if (removeWorkOrder || uploadedWorkOrder.IsMine == false)
					{
						// Only the base row is deleted here. The event flag is true on this path,
						// while DeleteWorkOrderBaseRecordAsync passes false.
						connection.Execute("DELETE FROM WorkOrders WHERE Id = ?", uploadedWorkOrder.Id);
						// raise deleted event for this work order
						Messenger.Publish(
							new WorkOrdersDeletedEvent(this, new CollectionUpdatedEventArgs<int>(new List<int> { uploadedWorkOrder.Id.Value }, true)));

						// Returning here skips the offline state cleanup and the upload error
						// deletion at the end of the method.
						return Notification.Success();
					}
					else
					{
						// Update the server keys - UserProfileConnectionId & StaffId should not have changed
						connection.Execute(
							"UPDATE WorkOrders SET ServerId = ?, ServerAssetId = ?, AssetCode = ?, AssetDescription = ? WHERE Id = ?",
							uploadedWorkOrder.ServerId,
							uploadedWorkOrder.ServerAssetId,
							uploadedWorkOrder.AssetCode,
							uploadedWorkOrder.AssetDescription,
							uploadedWorkOrder.Id);

						// Raise event to get UI to update
						this.RaiseUpdatedEvent(connection, entry.WorkOrderId);
					}

					break;

				// Each status case stores the status the server accepted. Read gives NotStarted,
				// Pause gives Paused, Stop gives AwaitingCompletion, and SignOff and Submit give
				// Completed.
				case ChangeType.Read:
					{
						connection.Execute(
							"Update WorkOrders SET MobileStatus = ? WHERE Id = ?",
							MobileStatus.NotStarted,
							uploadedWorkOrder.Id);
					}
					break;

				// Start also copies both start timestamps from the uploaded model, so the base row
				// takes the server's values.
				case ChangeType.Start:
					{
						connection.Execute(
							"Update WorkOrders SET MobileStatus = ?, WorkStartedOn = ?, LatestStartedResumedDate = ? WHERE Id = ?",
							MobileStatus.Started,
							uploadedWorkOrder.WorkStartedOn,
							uploadedWorkOrder.LatestStartedResumedDate,
							uploadedWorkOrder.Id);
					}
					break;

				case ChangeType.Pause:
					{
						connection.Execute(
							"Update WorkOrders SET MobileStatus = ? WHERE Id = ?",
							MobileStatus.Paused,
							uploadedWorkOrder.Id);
					}
					break;

				// Resume refreshes only LatestStartedResumedDate and leaves WorkStartedOn from the
				// original start.
				case ChangeType.Resume:
					{
						connection.Execute(
							"Update WorkOrders SET MobileStatus = ?, LatestStartedResumedDate = ? WHERE Id = ?",
							MobileStatus.Started,
							uploadedWorkOrder.LatestStartedResumedDate,
							uploadedWorkOrder.Id);
					}
					break;

				case ChangeType.Stop:
					{
						connection.Execute(
							"Update WorkOrders SET MobileStatus = ?, CompletedOn = ? WHERE Id = ?",
							MobileStatus.AwaitingCompletion,
							uploadedWorkOrder.CompletedOn,
							uploadedWorkOrder.Id);
					}
					break;

				// SignOff and Submit share one update; both write Completed and the uploaded
				// CompletedOn.
				case ChangeType.SignOff:
				case ChangeType.Submit:
					{
						connection.Execute(
							"Update WorkOrders SET MobileStatus = ?, CompletedOn = ? WHERE Id = ?",
							MobileStatus.Completed,
							uploadedWorkOrder.CompletedOn,
							uploadedWorkOrder.Id);
					}
					break;

				case ChangeType.Save:
					{
						// Save the server attributes in case the Work Order has changed state								
						var sqlBuilderResult = this._sqlBuilder
							.CreateUpdateStatementForConfirmingSaveUpload(uploadedWorkOrder);

						connection.Execute(sqlBuilderResult.Statement, sqlBuilderResult.Parameters);
					}
					break;

				// Any change type without a case here throws, even one that passed the assertion
				// above.
				default:
					throw new InvalidOperationException($"Work order change {entry.Change} is not supported");
			}

			// Remove any offline changes
			var hasChanges = this._changeLogRepository.HasWorkOrderChanges(connection, uploadedWorkOrder.Id.Value);
			// The offline row is deleted only when the change log reports no more entries for this
			// work order. Any still-queued entry keeps the locally edited values in place.
			if (!hasChanges)
			{
				connection.Execute("DELETE FROM WorkOrderOfflineState WHERE (WorkOrderId = ?)", uploadedWorkOrder.Id.Value);
			}

			// Upload errors are addressed by a path built from the connection id and work order
			// id. The Notification returned by DeleteErrors becomes this method's result.
			var notification = this._workOrderErrorsRepository
				.DeleteErrors(connection, ErrorPathBuilder.ForWorkOrder(uploadedWorkOrder.UserProfileConnectionId, entry.WorkOrderId), ErrorType.Upload);

			return notification;
		}

		/// <summary>
		/// Removes only the WorkOrders row. Offline state, change log and cache are not touched in
		/// this method. A deleted event is published inside the savepoint.
		/// </summary>
		public Task<Notification> DeleteWorkOrderBaseRecordAsync(int workOrderId)
		{
			string logMessage = $"Work Order Repository:  Deleting work order base record for Id {workOrderId}";

			return this.RunRepositoryTaskAsync(
				(IDbConnection connection) =>
				{
					var transactionPoint = connection.SaveTransactionPoint();

					connection.Execute("DELETE FROM WorkOrders WHERE Id = ?", workOrderId);
					Messenger.Publish(
							new WorkOrdersDeletedEvent(
								this, new CollectionUpdatedEventArgs<int>(new List<int> { workOrderId }, false)));

					connection.Release(transactionPoint);
				},
				logMessage);
		}

		/// <summary>
		/// Reads on the caller's connection, so inside a transaction it sees that transaction's own
		/// uncommitted writes. Returns null when no row matches.
		/// </summary>
		public WorkOrder FetchWorkOrder(IDbConnection connection, int workOrderId)
		{
			return this.FetchWorkOrderBySql(
				connection,
				this._sqlBuilder.CreateWorkOrderSelectFilterByIdSql(),
				workOrderId);
		}

		/// <summary>
		/// Binds workOrderId as the single parameter of fetchSql and loads computed state for the
		/// first row. SQLite errors are logged and rethrown as DbStoreException; other exceptions
		/// pass through unchanged.
		/// </summary>
		private WorkOrder FetchWorkOrderBySql(IDbConnection connection, string fetchSql, int workOrderId)
		{
			WorkOrder workOrder = null;

			try
			{
				Logger.Debug("Work Order Repository:  Fetching WorkOrder: {0}", workOrderId);

				var query = fetchSql;

				var list = connection.Query<WorkOrder>(query, workOrderId);

				// If the query returns several rows, only the first is kept and enriched.
				if (list != null && list.Count > 0)
				{
					workOrder = list[0];
					this.LoadWorkOrderState(connection, workOrder);
				}
			}
			catch (SQLiteException ex)
			{
				Logger.Error(ex, "Work Order Repository:  Fetching WorkOrder: {0} - FAILED", workOrderId);
				throw new DbStoreException(ex);
			}

			return workOrder;
		}

		/// <summary>
		/// Lists assets referenced by the user's base work orders, one per ServerId, ordered by
		/// Code. Rows without ServerAssetId are excluded by the query.
		/// </summary>
		public async Task<List<Asset>> FetchWorkOrderAssetsAsync(int userProfileConnectionId)
		{
			const string sql = @"
SELECT ServerAssetId ServerId, AssetCode Code, AssetDescription Description, AssetBarCode Barcode, AssetSerialNumber SerialNumber 
FROM WorkOrders 
WHERE ServerAssetId IS NOT NULL AND (UserProfileConnectionId = ?)";

			var results = new Notification();
			var logMessage = $"Work Order Repository: Fetching work order assets for UserProfileConnectionId: {userProfileConnectionId}";

			return await RunRepositoryTaskAsync(
				(IDbConnection connection, Notification notification) =>
				{
					var unionOfAssets = connection.Query<Asset>(sql, userProfileConnectionId).ToList();

					// Hold the distinct assets here - distinct on serverId
					var distinctAssets = new List<Asset>();

					// Not ideal looping approach reqd for comparisons
					foreach (var asset in unionOfAssets)
					{
						// Keeps the first row seen for each ServerId unless a later row has a
						// barcode and the kept one has none. For example, rows (A, blank), (A,
						// "123"), (A, "456") end with the "123" row: the second replaces the
						// first, and the third finds a barcode already set.
						var existingAsset = distinctAssets.FirstOrDefault(x => x.ServerId == asset.ServerId);
						if (existingAsset == null)
						{
							distinctAssets.Add(asset);
						}
						else
						{
							if (string.IsNullOrWhiteSpace(existingAsset.Barcode) && !string.IsNullOrWhiteSpace(asset.Barcode))
							{
								// Replace with the asset that has the barcode
								distinctAssets.Remove(existingAsset);
								distinctAssets.Add(asset);
							}
						}
					}

					// Replacement moves an asset to the end of the list, but this sort by Code
					// sets the final order.
					return distinctAssets.OrderBy(x => x.Code).ToList();
				},
				results,
				logMessage);
		}

		/// <summary>
		/// Serves from the cache unless useCache is false. On a miss or a bypass it loads on a new
		/// connection and returns null if the row is absent. The loaded result is not added to the
		/// cache here.
		/// </summary>
		public async Task<WorkOrder> FetchWorkOrderAsync(int workOrderId, bool useCache = true)
		{
			var workOrder = await Task
				.Run<WorkOrder>(() =>
				{
					var result = useCache ? this._cache.WorkOrders.Read(this._cache.WorkOrders.ResolveKey(workOrderId)) : null;

					if (result == null)
					{
						using (var connection = this.DbStore.CreateConnection("FetchWorkOrderAsync"))
						{
							result = this.FetchWorkOrder(connection, workOrderId);
						}
					}

					return result;
				})
				.ConfigureAwait(false);

			return workOrder;
		}

		// Fetches a work order base record only (no calculated props for work order details screen)
		public async Task<WorkOrder> FetchWorkOrderFromBaseAsync(int workOrderId)
		{
			// Always bypasses the cache and uses the base-table select. FetchWorkOrderBySql still
			// runs LoadWorkOrderState, so HasChanges and the spare and downtime counts are set on
			// the result.
			return await Task
				.Run<WorkOrder>(() =>
				{
					WorkOrder result;
					using (var connection = this.DbStore.CreateConnection("FetchWorkOrderFromBaseAsync"))
					{
						result = this.FetchWorkOrderBySql(
							connection,
							this._sqlBuilder.CreateWorkOrderSelectFromBaseTableByIdSql(),
							workOrderId);
					}

					return result;
				})
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Returns the single settings row for the connection, or null when none has been saved,
		/// since FirstOrDefault yields null on an empty list.
		/// </summary>
		public Task<WorkOrdersListSettings> FetchWorkOrderListSettingsAsync(
			int userProfileConnectionId,
			Notification results)
		{
			string logMessage = $"Work Order Repository: Fetching WorkOrder ListSettings for UserProfileConnectionId: {userProfileConnectionId}";

			return this.RunRepositoryTaskAsync(
				(IDbConnection connection, Notification notification) =>
				{
					const string sql = @"
SELECT 
    WS.UserProfileConnectionId,
    WS.FilterByMobileStatusNotStarted,
    WS.FilterByMobileStatusWorkStarted,
    WS.FilterByMobileStatusAwaitingSignOff,
    WS.FilterByMobileStatusSignedOff,    
    WS.SortByMobileStatus
FROM 
    WorkOrdersListSettings WS 
WHERE (WS.UserProfileConnectionId = ?)";

					var list = connection.Query<WorkOrdersListSettings>(sql, userProfileConnectionId);

					if (list == null)
					{
						return null;
					}

					return list.FirstOrDefault();
				}, results, logMessage);
		}

		/// <summary>
		/// Loads all of the user's work orders, fills their computed state with one bulk pass, and
		/// writes each into the cache under ResolveKey(Id).
		/// </summary>
		public async Task<List<WorkOrder>> FetchWorkOrdersAsync(int userProfileConnectionId)
		{
			var results = new Notification();
			var logMessage = $"Work Order Repository: Fetching work orders for UserProfileConnectionId: {userProfileConnectionId}";

			return await RunRepositoryTaskAsync(
				(IDbConnection connection, Notification notification) =>
				{
					var sql = this._sqlBuilder.CreateWorkOrderSelectFilterByConnectionIdSql();

					var list = connection.Query<WorkOrder>(sql, userProfileConnectionId);

					// Load the state for these work orders - WorkOrderState, and any other properties from related tables
					this.LoadWorkOrderState(connection, list);

					// Id.Value is read for every loaded row, so each row must carry an id.
					this._cache.WorkOrders.AddOrUpdateRange(list, (WorkOrder workOrder) =>
					{
						return this._cache.WorkOrders.ResolveKey(workOrder.Id.Value);
					});

					return list;
				},
				results,
				logMessage);
		}

		/// <summary>
		/// Pause keeps any preconfigured reason and free-text reason on the change-log entry.
		/// SaveMobileStatus increments HasBeenPausedCount.
		/// </summary>
		public async Task<Notification> PauseAsync(
			int workOrderId,
			string gpsPositionWellKnownText,
			int? preconfiguredReasonId,
			string reason)
		{
			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					this.SaveMobileStatus(
						connection,
						new SaveActionParameters()
						{
							WorkOrderId = workOrderId,
							ChangeType = ChangeType.Pause,
							GpsPositionWellKnownText = gpsPositionWellKnownText,
							PreconfiguredReasonId = preconfiguredReasonId,
							Reason = reason
						},
						results);
				},
				workOrderId,
				$"Work Order Repository:  Pause Work Order: {workOrderId}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// Resume increments HasBeenResumedCount and stamps LatestStartedResumedDate in UTC inside
		/// SaveMobileStatus.
		/// </summary>
		public async Task<Notification> ResumeAsync(int workOrderId, string gpsPositionWellKnownText)
		{
			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					this.SaveMobileStatus(
						connection,
						new SaveActionParameters()
						{
							WorkOrderId = workOrderId,
							ChangeType = ChangeType.Resume,
							GpsPositionWellKnownText = gpsPositionWellKnownText,
						},
						results);
				},
				workOrderId,
				$"Work Order Repository:  Resume Work Order: {workOrderId}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// Read supplies no SetOfflineState hook, so only the status is written to offline state.
		/// Its counters pass through unchanged.
		/// </summary>
		public async Task<Notification> ReadAsync(int workOrderId, string gpsPositionWellKnownText)
		{
			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					this.SaveMobileStatus(
						connection,
						new SaveActionParameters()
						{
							WorkOrderId = workOrderId,
							ChangeType = ChangeType.Read,
							GpsPositionWellKnownText = gpsPositionWellKnownText
						},
						results);
				},
				workOrderId,
				$"Work Order Repository:  Read Work Order: {workOrderId}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// Creates a new work order or saves edits to an existing one, and queues a Create or Save
		/// entry. The wrapper gets a null id so it raises no event. This lambda raises its own
		/// event, using the id assigned during insert, because that id is unknown before the call.
		/// </summary>
		public async Task<Notification> SaveOfflineWorkOrderAsync(int userProfileConnectionId, WorkOrder workOrder)
		{
			string logMessage = "Work Order Repository: Saving work order offline record with code " + workOrder.Code;

			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					var transactionPoint = connection.SaveTransactionPoint();

					results.AddRange(this.SaveOfflineWorkOrder(connection, userProfileConnectionId, workOrder));

					if (results.IsValid())
					{
						connection.Release(transactionPoint);
						this.RaiseUpdatedEvent(connection, workOrder.Id.Value);
					}
					else
					{
						// On invalid results nothing is published and the savepoint is never
						// released.
						connection.Rollback();
					}
				},
				null,
				logMessage);
		}

		/// <summary>
		/// Replaces settings by delete-then-insert inside one savepoint. Repeated saves for the
		/// same connection id therefore leave one row from this path.
		/// </summary>
		public Task<Notification> SaveWorkOrderListSettingsAsync(WorkOrdersListSettings settings)
		{
			string logMessage = "Work Order Repository:  Saving WorkOrderListSettings";

			return this.RunRepositoryTaskAsync(
				(IDbConnection connection) =>
				{
					var savePoint = connection.SaveTransactionPoint();
					connection.Execute("DELETE FROM WorkOrdersListSettings WHERE (UserProfileConnectionId = ?)", settings.UserProfileConnectionId);

					var sqlBuilderResult = this._sqlBuilder.CreateInsertWorkOrderListSettings(settings);

					connection.Execute(sqlBuilderResult.Statement, sqlBuilderResult.Parameters);
					connection.Release(savePoint);
				},
				logMessage);
		}

		/// <summary>
		/// Saves the signature document record, then its content, then the SignOff status change.
		/// Each step runs only while results are still valid. All steps share the wrapper's
		/// transaction, so a failure recorded in results rolls back the document too. ParentId and
		/// UserProfileConnectionId on the document must be set.
		/// </summary>
		public async Task<Notification> SignOffAsync(WorkOrderDocument document, Stream documentContent, string gpsPositionWellKnownText)
		{
			int? workOrderId = document.ParentId;

			return await this.RunWorkOrderRepositoryTaskAsync(
					async (IDbConnection connection, Notification results) =>
					{
						this._documentsRepository.SaveOfflineWorkOrderDocument(
							connection,
							document.UserProfileConnectionId.Value,
							document,
							results,
							false);

						if (results.IsValid())
						{
							await this._documentsRepository.SaveWorkOrderDocumentContentAsync(
								connection,
								document,
								documentContent,
								results,
								false,
								false);
						}

						if (results.IsValid())
						{
							// DocumentId links the queued SignOff entry to the document saved
							// above.
							this.SaveMobileStatus(
								connection,
								new SaveActionParameters()
								{
									WorkOrderId = workOrderId.Value,
									ChangeType = ChangeType.SignOff,
									GpsPositionWellKnownText = gpsPositionWellKnownText,
									DocumentId = document.Id
								},
								results);
						}
					},
					workOrderId.Value,
					$"Work Order Repository:  Sign Off Work Order: {workOrderId}, Document size: {documentContent.Length}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// The SetOfflineState hook stamps WorkStartedOn with local SystemTime.Now.
		/// SaveMobileStatus separately sets LatestStartedResumedDate in UTC.
		/// </summary>
		public async Task<Notification> StartAsync(
			int workOrderId,
			string gpsPositionWellKnownText,
			string reason,
			int? preconfiguredReasonId,
			BarcodeInputMethodType? barcodeInputMethod)
		{
			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					this.SaveMobileStatus(
						connection,
						new SaveActionParameters()
						{
							WorkOrderId = workOrderId,
							ChangeType = ChangeType.Start,
							GpsPositionWellKnownText = gpsPositionWellKnownText,
							Reason = reason,
							PreconfiguredReasonId = preconfiguredReasonId,
							BarcodeInputMethod = barcodeInputMethod,
							SetOfflineState = (WorkOrder w, DateTime t) =>
							{
								w.WorkStartedOn = t;
							}
						},
						results);
				},
				workOrderId,
				$"Work Order Repository:  Start Work Order: {workOrderId}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// Stop stamps CompletedOn with the local time used for the change-log entry.
		/// </summary>
		public async Task<Notification> StopAsync(int workOrderId, string gpsPositionWellKnownText)
		{
			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					this.SaveMobileStatus(
						connection,
						new SaveActionParameters()
						{
							WorkOrderId = workOrderId,
							ChangeType = ChangeType.Stop,
							GpsPositionWellKnownText = gpsPositionWellKnownText,
							SetOfflineState = (WorkOrder w, DateTime t) =>
							{
								w.CompletedOn = t;
							}
						},
						results);
				},
				workOrderId,
				$"Work Order Repository:  Stop Work Order: {workOrderId}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// Submit stamps CompletedOn the same way as Stop. Its target status comes from
		/// ChangeType.Submit via NewMobileStatus.
		/// </summary>
		public async Task<Notification> SubmitAsync(int workOrderId, string gpsPositionWellKnownText)
		{
			return await this.RunWorkOrderRepositoryTaskAsync(
				(IDbConnection connection, Notification results) =>
				{
					this.SaveMobileStatus(
						connection,
						new SaveActionParameters()
						{
							WorkOrderId = workOrderId,
							ChangeType = ChangeType.Submit,
							GpsPositionWellKnownText = gpsPositionWellKnownText,
							SetOfflineState = (WorkOrder w, DateTime t) =>
							{
								w.CompletedOn = t;
							}
						},
						results);
				},
				workOrderId,
				$"Work Order Repository:  Submit Work Order: {workOrderId}, GPS: {gpsPositionWellKnownText}");
		}

		/// <summary>
		/// Discards one queued change. It deletes that change-log entry, the whole offline state
		/// row for the work order and its upload errors, then republishes the work order. The
		/// offline row is removed whether or not other entries remain.
		/// </summary>
		public Task<Notification> UndoOfflineWorkOrderChangesAsync(
			int userProfileConnectionId,
			WorkOrderChangeLogEntry changeLogEntry)
		{
			string logMessage = "Work Order Repository:  Undo offline work order changes";

			return this.RunRepositoryTaskAsync(
				(IDbConnection connection) =>
				{
					var savePoint = connection.SaveTransactionPoint();
					this._changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, changeLogEntry);
					connection.Execute("DELETE FROM WorkOrderOfflineState WHERE (WorkOrderId = ?)", changeLogEntry.WorkOrderId);
					this._workOrderErrorsRepository.DeleteErrors(
						connection,
						ErrorPathBuilder.ForWorkOrder(userProfileConnectionId, changeLogEntry.WorkOrderId),
						ErrorType.Upload);

					// The event is raised before the savepoint is released. It reads on the same
					// connection, so the published copy reflects the deletions.
					this.RaiseUpdatedEvent(connection, changeLogEntry.WorkOrderId);
					connection.Release(savePoint);
				},
				logMessage);
		}

		/// <summary>
		/// Creates the offline state row from the model's current values, keyed by model.Id. The 27
		/// columns and arguments are positional and must stay in the same order. The UPDATE in
		/// SaveWorkOrderOfflineState lists the same columns and changes with it.
		/// </summary>
		private void InsertWorkOrderOfflineState(IDbConnection connection, WorkOrder model)
		{
			connection.Execute(
				@"INSERT INTO WorkOrderOfflineState 
(WorkOrderId, WorkStartedOn, CompletedOn, ContractorWorkPerformed, MobileStatus, Code, Signature, SignatureName, 
ServerAssetId, AssetCode, AssetDescription, AssetSerialNumber, AssetBarcode, AssetLookupFreeText,
WorkRequired, IsMine, FailedComponentId, FailureTypeId, FailureId, RootCauseId, RepairTypeId,
Notes, TypeOfWorkId, HasBeenPausedCount, HasBeenResumedCount, LatestStartedResumedDate, StaffId) 
Values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
					model.Id,
					model.WorkStartedOn,
					model.CompletedOn,
					model.ContractorWorkPerformed,
					model.MobileStatus,
					model.Code,
					model.Signature,
					model.SignatureName,
					model.ServerAssetId,
					model.AssetCode,
					model.AssetDescription,
					model.AssetSerialNumber,
					model.AssetBarcode,
					model.AssetLookupFreeText,
					model.WorkRequired,
					model.IsMine,
					model.FailedComponentId,
					model.FailureTypeId,
					model.FailureId,
					model.RootCauseId,
					model.RepairTypeId,
					model.Notes,
					model.TypeOfWorkId,
					model.HasBeenPausedCount,
					model.HasBeenResumedCount,
					model.LatestStartedResumedDate,
					model.StaffId);
		}

		/// <summary>
		/// Sets three computed properties for one work order. HasChanges is true when any
		/// change-log row exists. SparesCount excludes spares queued for deletion.
		/// WorkOrderDowntimesCount counts downtime rows with this ParentId.
		/// </summary>
		private void LoadWorkOrderState(IDbConnection connection, WorkOrder workOrder)
		{
			// Determine if there are pending work order changes
			const string pendingWorkOrderChangesSql = "SELECT Count (*) FROM WorkOrderChangeLog WHERE WorkOrderId = ?";
			workOrder.HasChanges = connection.ExecuteScalar<int>(pendingWorkOrderChangesSql, workOrder.Id) > 0;

			// Calculate the number of pending work task spares for this work order - has to exclude pending deletes of work task spares
			string sql = string.Format(
				CultureInfo.InvariantCulture,
				$@"
SELECT 
    W.Id AS WorkOrderId, 
    COUNT(S.Id) AS SpareCount,
    CASE WHEN WCL.Id NOT NULL THEN 1 ELSE 0 END as PendingDeletion
FROM 
    WorkTaskSpares S 
    JOIN WorkOrders W ON (W.Id = S.WorkOrderId)    
    LEFT JOIN WorkOrderChangeLog WCL ON ((WCL.TaskSpareId = S.Id) AND (WCL.Change = {(int)ChangeType.DeleteTaskSpare}))
WHERE 
    (W.Id IN ({workOrder.Id})) AND (PendingDeletion = 0)
GROUP BY W.Id");

			var spareCounts = connection.Query<WorkOrderSpareCount>(sql);
			var sparesCount = spareCounts.FirstOrDefault(x => x.WorkOrderId.Equals(workOrder.Id));
			// A work order with no counted spares produces no group row, so the count falls back
			// to 0.
			workOrder.SparesCount = sparesCount?.SpareCount ?? 0;

			const string sqlFetchDowntimes = "SELECT Count (*) FROM WorkOrderDowntimes WHERE ParentId = ?";
			workOrder.WorkOrderDowntimesCount = connection.ExecuteScalar<int>(sqlFetchDowntimes, workOrder.Id);
		}

		/// <summary>
		/// Bulk form for a list: three queries in total instead of three per work order. Spare and
		/// downtime counts come only from rows carrying the first work order's
		/// UserProfileConnectionId. Unlike the single form, SparesCount here includes spares queued
		/// for deletion.
		/// </summary>
		private void LoadWorkOrderState(IDbConnection connection, List<WorkOrder> workOrders)
		{
			// Returns early on an empty list because First() below would throw on it.
			if (workOrders.Count <= 0)
			{
				return;
			}

			// Determine which work orders have pending changes
			string findWorkOrdersWithChangesSQL = string.Format(
				CultureInfo.InvariantCulture,
				"SELECT DISTINCT c.WorkOrderId FROM WorkOrderChangeLog c WHERE c.WorkOrderId IN ({0})",
				string.Join(",", workOrders.Select(x => x.Id)));

			// Ids are joined into a literal list, for example "4,7,9". Only ids that appear in the
			// change log come back.
			var workOrderIdsWithChanges = connection.Query<WorkOrderOfflineId>(findWorkOrdersWithChangesSQL);

			// Calculate the number of active spares
			//
			// NOTE: Optimized for performance reasons: Aggregrate is only calculated for the work orders in the screen
			// UserProfileConnectionId - denormalized added for performance as we're only bringing back rows with indexed primary key
			string sqlFetchAllWorkOrderFetchSparesCount = @"
SELECT 
    W.Id AS WorkOrderId, 
    COUNT(s.Id) AS SpareCount 
FROM 
    WorkTaskSpares s
    JOIN WorkOrders W ON (W.Id = s.WorkOrderId)    
WHERE 
    (s.UserProfileConnectionId = ?) 
GROUP BY W.Id";
			var spareCounts = connection.Query<WorkOrderSpareCount>(sqlFetchAllWorkOrderFetchSparesCount, workOrders.First().UserProfileConnectionId);

			// Calculate the number of downtimes
			string sqlFetchAllWorkOrderFetchDowntimesCount = @"
SELECT 
    W.Id AS WorkOrderId, 
    COUNT(d.Id) AS DowntimeCount 
FROM 
    WorkOrderDowntimes d
    JOIN WorkOrders W ON (W.Id = d.ParentId)    
WHERE 
    (d.UserProfileConnectionId = ?) 
GROUP BY W.Id";
			var downtimeCounts = connection.Query<WorkOrderDowntimeCount>(sqlFetchAllWorkOrderFetchDowntimesCount, workOrders.First().UserProfileConnectionId);

			// Set these properties on the Work Orders
			foreach (var workOrder in workOrders)
			{
				// Work order changes pending
				workOrder.HasChanges = workOrderIdsWithChanges.Any(x => x.WorkOrderId.Equals(workOrder.Id));

				// Spares
				var sparesCount = spareCounts.FirstOrDefault(x => x.WorkOrderId.Equals(workOrder.Id));
				// Work orders absent from the grouped results get 0 rather than keeping an older
				// value.
				workOrder.SparesCount = sparesCount?.SpareCount ?? 0;

				// Downtimes
				var downtimesCount = downtimeCounts.FirstOrDefault(x => x.WorkOrderId.Equals(workOrder.Id));
				workOrder.WorkOrderDowntimesCount = downtimesCount?.DowntimeCount ?? 0;
			}
		}

		/// <summary>
		/// Maps the server id that AsReferenceModel builds from the work order to a local id for
		/// table T, inserting the reference row when none exists for that connection and server id.
		/// For example, a FailureType with ServerId 42 and no local row is inserted and its new key
		/// returned; the next call finds it and returns the same key.
		/// </summary>
		private int MergeReferenceData<T>(IDbConnection connection, WorkOrder workOrder)
			where T : class, IReferenceModel, new()
		{
			var databaseTableName = ReferenceModelMap.GetDatabaseTableName<T>();
			var referenceModel = workOrder.AsReferenceModel<WorkOrder, T>();
			var localId = this.FetchMobileIdForServerId(
				connection,
				referenceModel.UserProfileConnectionId.Value,
				databaseTableName,
				referenceModel.ServerId);

			if (localId == null)
			{
				// Does not exist so create a new one
				var sqlBuilderResult = this._referenceModelSqlBuilder
					.CreateReferenceDataInsertStatement<T>(referenceModel);

				connection.Execute(sqlBuilderResult.Statement, sqlBuilderResult.Parameters);

				// The key is read immediately after the insert, with no other insert on this
				// connection between them.
				return connection.GetAutoIncrementPrimaryKey(databaseTableName);
			}
			else
			{
				// Exists so return the localId
				return localId.Value;
			}
		}

		/// <summary>
		/// Each foreign key becomes null when its server id is null, otherwise a resolved or newly
		/// created local id. This runs before the work order or offline row is written so those
		/// writes carry the local ids.
		/// </summary>
		private void PrepareFailureAnalysisForSaving(IDbConnection connection, WorkOrder workOrder)
		{
			workOrder.FailedComponentId = workOrder.FailedComponentServerId == null
				? null
				: this.MergeReferenceData<Component>(connection, workOrder);

			workOrder.FailureTypeId = workOrder.FailureTypeServerId == null
				? null
				: this.MergeReferenceData<FailureType>(connection, workOrder);

			workOrder.FailureId = workOrder.FailureServerId == null
				? null
				: this.MergeReferenceData<Failure>(connection, workOrder);

			workOrder.RootCauseId = workOrder.RootCauseServerId == null
				? null
				: this.MergeReferenceData<RootCause>(connection, workOrder);

			workOrder.RepairTypeId = workOrder.RepairTypeServerId == null
				? null
				: this.MergeReferenceData<RepairType>(connection, workOrder);
		}

		/// <summary>
		/// TypeOfWorkId follows the same null-or-merge rule as the failure analysis keys.
		/// </summary>
		private void PrepareTypeOfWorkForSaving(IDbConnection connection, WorkOrder workOrder)
		{
			workOrder.TypeOfWorkId = workOrder.TypeOfWorkServerId == null
				? null
				: this.MergeReferenceData<TypeOfWork>(connection, workOrder);
		}

		/// <summary>
		/// StaffId is derived from ServerStaffId by the same rule.
		/// </summary>
		private void PrepareStaffMemberForSaving(IDbConnection connection, WorkOrder workOrder)
		{
			workOrder.StaffId = workOrder.ServerStaffId == null
				? null
				: this.MergeReferenceData<StaffMember>(connection, workOrder);
		}

		/// <summary>
		/// Evicts the cached copy first so the next FetchWorkOrderAsync reloads from the database.
		/// It then re-reads on the given connection and publishes that copy. Nothing is published
		/// when the row no longer exists.
		/// </summary>
		private void RaiseUpdatedEvent(IDbConnection connection, int workOrderId)
		{
			this._cache.WorkOrders.Remove(this._cache.WorkOrders.ResolveKey(workOrderId));

			var workOrder = this.FetchWorkOrder(connection, workOrderId);

			if (workOrder != null)
			{
				Messenger.Publish(
					new WorkOrdersUpdatedEvent(
						this, new CollectionUpdatedEventArgs<WorkOrder>(new List<WorkOrder> { workOrder }, false)));
			}
		}

		/// <summary>
		/// Awaitable form of the wrapper, used when a step awaits, as SignOffAsync does. The work
		/// order id is always required here.
		/// </summary>
		private async Task<Notification> RunWorkOrderRepositoryTaskAsync(
			Func<IDbConnection, Notification, Task> function,
			int workOrderId,
			string logMessage)
		{
			return await this.RunRepositoryTaskAsync(
				async (IDbConnection connection) =>
				{
					// Begins a transaction. The Notification handed to the step decides commit or
					// rollback, so a failure recorded in results undoes every write the step made.
					connection.BeginTransaction();

					var results = new Notification();

					await function.Invoke(connection, results);

					if (results.IsValid())
					{
						connection.Commit();
					}
					else
					{
						connection.Rollback();
					}

					// The event is raised only after a successful commit. For status actions it
					// follows the publish SaveMobileStatus already made inside the transaction.
					if (results.IsValid())
					{
						this.RaiseUpdatedEvent(connection, workOrderId);
					}

					return results;
				},
				logMessage);
		}

		/// <summary>
		/// Synchronous form. A null workOrderId skips the event, which suits callers whose id is
		/// only known after an insert.
		/// </summary>
		private async Task<Notification> RunWorkOrderRepositoryTaskAsync(
			Action<IDbConnection, Notification> action,
			int? workOrderId,
			string logMessage)
		{
			return await this.RunRepositoryTaskAsync(
				(IDbConnection connection) =>
				{
					connection.BeginTransaction();

					var results = new Notification();

					action.Invoke(connection, results);

					if (results.IsValid())
					{
						connection.Commit();
					}
					else
					{
						connection.Rollback();
					}

					if (results.IsValid() && workOrderId != null)
					{
						this.RaiseUpdatedEvent(connection, workOrderId.Value);
					}

					return results;
				},
				logMessage);
		}

		/// <summary>
		/// Shared by every status action. It loads the work order on the transaction's connection,
		/// checks the transition, updates status, counters and timestamps on the model, writes
		/// offline state and queues a change-log entry. A missing work order or a rejected
		/// transition returns before any write.
		/// </summary>
		private void SaveMobileStatus(IDbConnection connection, SaveActionParameters saveParameters, Notification results)
		{
			Logger.Debug("Work Order Repository: SaveMobileStatus: WorkOrderId = {0} - Started", saveParameters.WorkOrderId);

			var workOrder = this.FetchWorkOrder(connection, saveParameters.WorkOrderId);

			if (workOrder == null)
			{
				results.Add(new NotificationItem(AppResources.MessageSaveMobileStatusFailed));
				Logger.Error("Work Order Repository: SaveMobileStatus: workOrder == Null, WorkOrderId = {0} - FAILED", saveParameters.WorkOrderId);
				return;
			}

			var currentMobileStatus = workOrder.MobileStatus;
			// The target status is derived from the change type, so each action maps to exactly
			// one status.
			var newMobileStatus = saveParameters.ChangeType.NewMobileStatus();
			if (!WorkOrderStatusValidator.CanChangeStatus(currentMobileStatus, newMobileStatus, results))
			{
				return;
			}

			// Update the MobileStatus and associated attributes
			workOrder.MobileStatus = newMobileStatus;

			// Each counter grows by one only for its own change type. A second Pause takes
			// HasBeenPausedCount from 1 to 2 and leaves HasBeenResumedCount unchanged.
			workOrder.HasBeenPausedCount = saveParameters.ChangeType == ChangeType.Pause ?
				workOrder.HasBeenPausedCount + 1 : workOrder.HasBeenPausedCount;

			workOrder.HasBeenResumedCount = saveParameters.ChangeType == ChangeType.Resume ?
				workOrder.HasBeenResumedCount + 1 : workOrder.HasBeenResumedCount;

			// This local time is passed to the SetOfflineState hook and becomes the change-log
			// timestamp. LatestStartedResumedDate below uses UTC instead.
			var now = SystemTime.Now();

			if (saveParameters.ChangeType == ChangeType.Start || saveParameters.ChangeType == ChangeType.Resume)
			{
				workOrder.LatestStartedResumedDate = SystemTime.UtcNow();
			}

			// Caller can supply custom offline state logic
			saveParameters.SetOfflineState?.Invoke(workOrder, now);

			// Save WorkOrderOfflineState - there may be existing offline work order state
			this.SaveWorkOrderOfflineState(connection, workOrder);

			// Save the MobileStatus change
			var changeLogEntry = new WorkOrderChangeLogEntry(
				saveParameters.WorkOrderId,
				saveParameters.ChangeType,
				now,
				saveParameters.DocumentId,
				Guid.NewGuid(),
				saveParameters.GpsPositionWellKnownText)
				{
					PreconfiguredReasonId = saveParameters.PreconfiguredReasonId,
					ChangeReason = saveParameters.Reason,
					BarcodeInputMethod = saveParameters.BarcodeInputMethod
				};

			// Raise event to get UI to update
			this.RaiseUpdatedEvent(connection, saveParameters.WorkOrderId);

			// Saved after the event is raised. Any failure lands in results, which the wrapper
			// checks before committing.
			this._changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, results);

			Logger.Debug("Work Order Repository: SaveMobileStatus: WorkOrderId = {0} - Completed", saveParameters.WorkOrderId);
		}

		/// <summary>
		/// Resolves reference ids first. A null Id means Create: the base row and a fresh offline
		/// row are inserted. An existing Id means Save: only offline state is written. Either way
		/// one change-log entry is queued, with no document or GPS value.
		/// </summary>
		private Notification SaveOfflineWorkOrder(IDbConnection connection, int userProfileConnectionId, WorkOrder workOrder)
		{
			var notification = new Notification();

			// Foreign keys
			this.PrepareFailureAnalysisForSaving(connection, workOrder);
			this.PrepareTypeOfWorkForSaving(connection, workOrder);
			this.PrepareStaffMemberForSaving(connection, workOrder);

			// Save Work Order and State
			var forCreate = workOrder.Id == null ? true : false;
			if (forCreate)
			{
				// New base rows take the caller's connection id; an existing row keeps its own.
				workOrder.UserProfileConnectionId = userProfileConnectionId;
				var sqlBuilderResult = this._sqlBuilder.CreateInsertStatement(workOrder);
				connection.Execute(sqlBuilderResult.Statement, sqlBuilderResult.Parameters);

				// The generated key is written back into workOrder.Id, which the offline insert,
				// the change-log entry and the caller's event all use.
				workOrder.Id = connection.GetAutoIncrementPrimaryKey("WorkOrders");

				this.InsertWorkOrderOfflineState(connection, workOrder);
			}
			else
			{
				// Edits to an existing work order go to offline state only; its base row is left
				// as it is.
				this.SaveWorkOrderOfflineState(connection, workOrder);
			}

			// Save change script
			var changeLogEntry = new WorkOrderChangeLogEntry(
				workOrder.Id.Value,
				forCreate ? ChangeType.Create : ChangeType.Save,
				SystemTime.Now(),
				null,
				Guid.NewGuid(),
				null);

			this._changeLogRepository.SaveWorkOrderChangeLogEntry(connection, changeLogEntry, notification);

			return notification;
		}

		/// <summary>
		/// Upsert of offline state. It inserts when no row exists for model.Id, otherwise
		/// overwrites all 26 non-key columns from the model. Any field left unset on the model
		/// replaces the stored value with that unset value.
		/// </summary>
		private void SaveWorkOrderOfflineState(IDbConnection connection, WorkOrder model)
		{
			// Save the work order - SaveWorkOrder
			// There has to be a stated WorkOrderOfflineState record before saving, it will be populated
			// with server attributes when the server gets the offline request
			bool existsInWorkOrderOfflineState =
				connection.ExecuteScalar<bool>("SELECT EXISTS(SELECT 1 FROM WorkOrderOfflineState WHERE (WorkOrderId = ?))", model.Id);
			if (!existsInWorkOrderOfflineState)
			{
				// Should really never get to here - means WorkOrder state has not been setup when the work order was saved in the UI
				this.InsertWorkOrderOfflineState(connection, model);
				return;
			}

			// Arguments are positional: the 26 SET values in column order, then model.Id for the
			// WHERE.
			connection.Execute(@"

                UPDATE WorkOrderOfflineState
                SET  
                    WorkStartedOn = ?,
                    CompletedOn = ?,
                    ContractorWorkPerformed = ?,
                    MobileStatus = ?,
                    Code = ?,
                    Signature = ?,
                    SignatureName = ?,
                    ServerAssetId = ?,
                    AssetCode = ?,
                    AssetDescription = ?,
                    AssetSerialNumber = ?,
                    AssetBarcode = ?,
                    AssetLookupFreeText = ?,
                    WorkRequired = ?,
                    IsMine = ?, 
                    FailedComponentId = ?,
                    FailureTypeId = ?,
                    FailureId = ?,
                    RootCauseId = ?,
                    RepairTypeId = ?,
                    Notes = ?,
                    TypeOfWorkId = ?,
                    HasBeenPausedCount = ?,
                    HasBeenResumedCount = ?,
                    LatestStartedResumedDate = ?,
                    StaffId = ?
                WHERE
                     (WorkOrderId = ?)    
                ",
					model.WorkStartedOn,
					model.CompletedOn,
					model.ContractorWorkPerformed,
					model.MobileStatus,
					model.Code,
					model.Signature,
					model.SignatureName,
					model.ServerAssetId,
					model.AssetCode,
					model.AssetDescription,
					model.AssetSerialNumber,
					model.AssetBarcode,
					model.AssetLookupFreeText,
					model.WorkRequired,
					model.IsMine,
					model.FailedComponentId,
					model.FailureTypeId,
					model.FailureId,
					model.RootCauseId,
					model.RepairTypeId,
					model.Notes,
					model.TypeOfWorkId,
					model.HasBeenPausedCount,
					model.HasBeenResumedCount,
					model.LatestStartedResumedDate,
					model.StaffId,
					model.Id);
		}

		#region Inner Classes

		/// <summary>
		/// Carries one status action's inputs into SaveMobileStatus. Unset optional fields stay
		/// null and are stored as such on the change-log entry.
		/// </summary>
		private class SaveActionParameters
		{
			public ChangeType ChangeType { get; set; }

			public int? DocumentId { get; set; }

			public string GpsPositionWellKnownText { get; set; }

			public int? PreconfiguredReasonId { get; set; }

			public BarcodeInputMethodType? BarcodeInputMethod { get; set; }

			public string Reason { get; set; }

			/// <summary>
			/// Optional hook run with the model and the local timestamp before offline state is
			/// saved. Start, Stop and Submit use it to set their dates.
			/// </summary>
			public Action<WorkOrder, DateTime> SetOfflineState { get; set; }

			public int WorkOrderId { get; set; }
		}

		/// <summary>
		/// Row shape for the DISTINCT WorkOrderId query; the property name matches the selected
		/// column.
		/// </summary>
		private class WorkOrderOfflineId
		{
			public int WorkOrderId { get; set; }
		}

		/// <summary>
		/// Row shape for the spare count queries. Properties match the WorkOrderId and SpareCount
		/// aliases, and the extra PendingDeletion column has no property.
		/// </summary>
		private class WorkOrderSpareCount
		{
			public int SpareCount { get; set; }

			public int WorkOrderId { get; set; }
		}

		/// <summary>
		/// Row shape for the grouped downtime query, matching the WorkOrderId and DowntimeCount
		/// aliases.
		/// </summary>
		private class WorkOrderDowntimeCount
		{
			public int DowntimeCount { get; set; }

			public int WorkOrderId { get; set; }
		}

		#endregion

		#region SqlConstants

		/// <summary>
		/// Named copies of SQL text that the methods above write inline.
		/// </summary>
		private static class SqlConstants
		{
			public const string SqlDeleteFromWorkOrderOfflineState = @"DELETE FROM WorkOrderOfflineState WHERE (WorkOrderId = ?)";

			public const string SqlDeleteWorkOrderBaseRecord = @"DELETE FROM WorkOrders WHERE Id = ?";

			public const string SqlDeleteWorkOrderListSettings = @"DELETE FROM WorkOrdersListSettings WHERE (UserProfileConnectionId = ?)";

			public const string SqlFetchAllWorkOrderFetchSparesCount = @"
SELECT 
    W.Id AS WorkOrderId, 
    COUNT(s.Id) AS SpareCount 
FROM 
    WorkTaskSpares s
    JOIN WorkOrders W ON (W.Id = s.WorkOrderId)    
WHERE 
    (s.UserProfileConnectionId = ?) 
GROUP BY W.Id";

			public const string SqlFetchAllWorkOrderFetchDowntimesCount = @"
SELECT 
    W.Id AS WorkOrderId, 
    COUNT(d.Id) AS DowntimeCount 
FROM 
    WorkOrderDowntimes d
    JOIN WorkOrders W ON (W.Id = d.ParentId)    
WHERE 
    (d.UserProfileConnectionId = ?) 
GROUP BY W.Id";

			public const string SqlFetchWorkOrderListSettings = @"
SELECT 
    WS.UserProfileConnectionId,
    WS.FilterByMobileStatusNotStarted,
    WS.FilterByMobileStatusWorkStarted,
    WS.FilterByMobileStatusAwaitingSignOff,
    WS.FilterByMobileStatusSignedOff,    
    WS.SortByMobileStatus
FROM 
    WorkOrdersListSettings WS 
WHERE (WS.UserProfileConnectionId = ?)";

			/// <summary>
			/// {0} takes the DeleteTaskSpare value and {1} the comma-joined ids via string.Format;
			/// neither is a bound parameter.
			/// </summary>
			public const string SqlFetchWorkOrderSparesCount = @"
SELECT 
    W.Id AS WorkOrderId, 
    COUNT(S.Id) AS SpareCount,
    CASE WHEN WCL.Id NOT NULL THEN 1 ELSE 0 END as PendingDeletion
FROM 
    WorkTaskSpares S 
    JOIN WorkOrders W ON (W.Id = S.WorkOrderId)    
    LEFT JOIN WorkOrderChangeLog WCL ON ((WCL.TaskSpareId = S.Id) AND (WCL.Change = {0}))
WHERE 
    (W.Id IN ({1})) AND (PendingDeletion = 0)
GROUP BY W.Id";

			/// <summary>
			/// {0} is filled with a comma-joined id list, as in the bulk LoadWorkOrderState.
			/// </summary>
			public const string SqlFindWorkOrderIdsWithChanges = "SELECT DISTINCT c.WorkOrderId FROM WorkOrderChangeLog c WHERE c.WorkOrderId IN ({0})";

			public const string SqlInsertWorkOrderOfflineState = @"INSERT INTO WorkOrderOfflineState 
(WorkOrderId, WorkStartedOn, CompletedOn, ContractorWorkPerformed, MobileStatus, Code, Signature, SignatureName, 
ServerAssetId, AssetCode, AssetDescription, AssetSerialNumber, AssetBarcode, AssetLookupFreeText,
WorkRequired, IsMine, FailedComponentId, FailureTypeId, FailureId, RootCauseId, RepairTypeId,
Notes, TypeOfWorkId, HasBeenPausedCount, HasBeenResumedCount, LatestStartedResumedDate, StaffId) 
Values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

			public const string SqlSelectWorkOrderAssets = @"
SELECT ServerAssetId ServerId, AssetCode Code, AssetDescription Description, AssetBarCode Barcode, AssetSerialNumber SerialNumber 
FROM WorkOrders 
WHERE ServerAssetId IS NOT NULL AND (UserProfileConnectionId = ?)";

			public const string SqlUpdateWorkOrderAssetOfflineState = @"
               UPDATE WorkOrderOfflineState
                SET  
                    ServerAssetId = ?,
                    AssetCode = ?,
                    AssetDescription = ?,
                    AssetBarcode = ?,
                    AssetSerialNumber = ?,
                    AssetLookupFreeText = ?

                WHERE
                     (WorkOrderId = ?)
                ";

			public const string SqlUpdateWorkOrderOfflineState = @"

                UPDATE WorkOrderOfflineState
                SET  
                    WorkStartedOn = ?,
                    CompletedOn = ?,
                    ContractorWorkPerformed = ?,
                    MobileStatus = ?,
                    Code = ?,
                    Signature = ?,
                    SignatureName = ?,
                    ServerAssetId = ?,
                    AssetCode = ?,
                    AssetDescription = ?,
                    AssetSerialNumber = ?,
                    AssetBarcode = ?,
                    AssetLookupFreeText = ?,
                    WorkRequired = ?,
                    IsMine = ?, 
                    FailedComponentId = ?,
                    FailureTypeId = ?,
                    FailureId = ?,
                    RootCauseId = ?,
                    RepairTypeId = ?,
                    Notes = ?,
                    TypeOfWorkId = ?,
                    HasBeenPausedCount = ?,
                    HasBeenResumedCount = ?,
                    LatestStartedResumedDate = ?,
                    StaffId = ?
                WHERE
                     (WorkOrderId = ?)    
                ";

			public const string SqlWorkOrderHasChanges = "SELECT Count (*) FROM WorkOrderChangeLog WHERE WorkOrderId = ?";

			public const string SqlWorkOrderDowntimesCount = "SELECT Count (*) FROM WorkOrderDowntimes WHERE ParentId = ?";

			/// <summary>
			/// EXISTS yields 0 or 1, which ExecuteScalar&lt;bool&gt; reads as false or true.
			/// </summary>
			public const string SqlWorkOrderOfflineStateExists = "SELECT EXISTS(SELECT 1 FROM WorkOrderOfflineState WHERE (WorkOrderId = ?))";
		}

		#endregion
	}
}
