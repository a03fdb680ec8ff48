/*
 * Declares paged online lookups for data used when filling in work orders. Each call takes a
 * search input, a Notification for results, the operation context and a skip/take pair, and
 * returns one page as a list. Asset lookups search by barcode, by code and serial number, or by a
 * fuzzy phrase. Component lookups are scoped by component id, and the stock, non-stock item,
 * supplier, unit and warehouse lookups are scoped by work order id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Services
{
    public interface IOnlineLookupService
    {
        /// <summary>
        /// Under the usual skip/take meaning, skipCount 20 with takeCount 10 asks for the third
        /// page of ten results.
        /// </summary>
        Task<List<Asset>> AssetBarcodeLookupAsync(string barCode, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<Asset>> AssetCodeAndSerialNumberLookupAsync(string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<AssetComponent>> AssetComponentLookupAsync(long assetId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<Asset>> AssetFuzzyLookupAsync(string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        /// <summary>
        /// failureTypeId is nullable, so the failure search can run with or without a failure type
        /// to narrow it.
        /// </summary>
        Task<List<LookupFailure>> ComponentFailureLookupAsync(long componentId, long? failureTypeId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<LookupFailureType>> ComponentFailureTypeLookupAsync(long componentId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<LookupRepairType>> ComponentRepairTypeLookupAsync(long componentId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<LookupRootCause>> ComponentRootCauseLookupAsync(long componentId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        /// <summary>
        /// Coded non-stock item and stock item searches both take a warehouse id as well as the
        /// work order id.
        /// </summary>
        Task<List<LookupCodedNonStockItem>> CodedNonStockItemLookupAsync(long workOrderId, long warehouseId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        /// <summary>
        /// This and UnitOfMeasurementLookupAsync name their parameters results, operation, skip and
        /// take, but keep the same positions as the other lookups.
        /// </summary>
        Task<List<StockItem>> StockItemLookupAsync(long workOrderId, long warehouseId, string searchPhrase, Notification results, IOperationContext<WorkManagerContext> operation, int skip, int take);
        Task<List<LookupSupplier>> SupplierLookupAsync(long workOrderId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
        Task<List<LookupUnitOfMeasurement>> UnitOfMeasurementLookupAsync(long workOrderId, string searchPhrase, Notification results, IOperationContext<WorkManagerContext> operation, int skip, int take);
        Task<List<LookupWarehouse>> WarehouseLookupAsync(long workOrderId, string searchPhrase, Notification notification, IOperationContext<WorkManagerContext> context, int skipCount, int takeCount);
    }
}
