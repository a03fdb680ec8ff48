/*
 * Uploads a locally created work order to the server. If the order has no asset server id,
 * InsertWorkOrder first resolves one through an online barcode or free-text lookup that must match
 * exactly one asset. It then inserts the order with its documents, and on success writes the
 * returned server id back onto the order. Problems are gathered in one Notification and returned
 * inside an UploadResult instead of being thrown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class WorkOrderCreateSyncService : IWorkOrderCreateSyncService
	{
		public WorkOrderCreateSyncService(IExpressFeedbackService feedbackService, IOnlineLookupService onlineLookupService)
		{
			_feedbackService = feedbackService;
			_onlineLookupService = onlineLookupService;
		}

		public async Task<UploadResult> InsertWorkOrder(WorkOrder workOrder, List<WorkOrderDocument> documents, IOperationContext<WorkManagerContext> context)
		{
			// An order that already has a server id is treated as done and reported as success
			// without contacting the server.
			if (workOrder.ServerId != null)
			{
				Logger.Warn("InsertWorkOrder: Change Log entry to insert a work order was ignored because the server already has an Id");
				return UploadResult.Build(Notification.Success());
			}

			var results = new Notification();
			if (workOrder.ServerAssetId == null && !await TryLookupAssetId(workOrder, results, context))
			{
				Logger.Error("InsertWorkOrder sync: Asset lookup failed: " + results.ToString(", "));
				return UploadResult.Build(results);
			}
			Check.Assert(workOrder.ServerAssetId != null, () => "AssetId must have a value before a work order can be inserted");

			var serverId = await _feedbackService.InsertWorkOrderAsync(workOrder, documents, results, context);
			if (results.IsValid())
			{
				// If an order marked IsMine cannot be fetched back after insertion, it is reported
				// as out of range, and ServerId stays unset.
				if (workOrder.IsMine && await _feedbackService.GetWorkOrderAsync(serverId.Value, results, context) == null)
				{
					return UploadResult.BuildForOutOfRange(results);
				}

				workOrder.ServerId = serverId.Value;
			}
			return UploadResult.Build(results);
		}

		private async Task<bool> TryLookupAssetId(WorkOrder workOrder, Notification results, IOperationContext<WorkManagerContext> context)
		{
			// Exactly one of free text and barcode must be non-blank; blank free text means the
			// barcode path is used.
			Check.Assert(string.IsNullOrWhiteSpace(workOrder.AssetLookupFreeText) ^ string.IsNullOrWhiteSpace(workOrder.AssetBarcode), () => "Must specify witherr bar code or free text (and not both) when asset id does not have a value");
			var barCodeLookupRequired = string.IsNullOrWhiteSpace(workOrder.AssetLookupFreeText);

			var assets = barCodeLookupRequired
				? await _onlineLookupService.AssetBarcodeLookupAsync(workOrder.AssetBarcode, results, context, 0, 2) : 
				await _onlineLookupService.AssetCodeAndSerialNumberLookupAsync(workOrder.AssetLookupFreeText, results, context, 0, 2);

			// More than one match is ambiguous and no match means not found. Both cases add a
			// failure and leave the order unchanged.
			if (assets.Count > 1)
			{
				results.AddRange(Notification.Failure(barCodeLookupRequired ? AppResources.AssetLookupBarcodeMoreThanOneFound : AppResources.AssetLookupFreetTextMoreThanOneFound));
				return false;
			}
			if (assets.Count <= 0)
			{
				results.AddRange(Notification.Failure(barCodeLookupRequired ? AppResources.AssetLookupBarcodeNoAssetsFound : AppResources.AssetLookupFreeTextNoAssetsFound));
				return false;
			}

			// Copying the code and description along with the id changes the caller's work order
			// even before the insert runs.
			workOrder.ServerAssetId = assets[0].ServerId;
			workOrder.AssetCode = assets[0].Code;
			workOrder.AssetDescription = assets[0].Description;
			return true;
		}

		readonly IExpressFeedbackService _feedbackService;
		readonly IOnlineLookupService _onlineLookupService;
	}
}
