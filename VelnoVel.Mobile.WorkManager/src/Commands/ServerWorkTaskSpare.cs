/*
 * Represents one spare-part line on a work task as exchanged in JSON over HTTP, with stock,
 * supplier, unit, quantity, cost and currency details. Nullable ids and text fields are omitted
 * from serialized JSON when null. Non-nullable numbers, dates and ids are always written, and they
 * keep zero or their type's default when a payload lacks them. AsWorkTaskSpare turns a received
 * spare into the local WorkTaskSpare model for a given connection, copying the item, supplier,
 * unit, warehouse, quantity, price and source-currency values.
 */
using System;

using Newtonsoft.Json;

using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerWorkTaskSpare : IHttpEntity
    {
        #region Properties

        /// <summary>
        /// This is null when no approved quantity was sent, and AsWorkTaskSpare maps that null to
        /// 0.
        /// </summary>
        [JsonProperty("approvedQtyReq", NullValueHandling = NullValueHandling.Ignore)]
        public double? ApprovedQuantityRequired { get; set; }

        [JsonProperty("costCentreId")]
        public long CostCentreId { get; set; }

        [JsonProperty("costElementId")]
        public long CostElementId { get; set; }

        [JsonProperty("extRef", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalReference { get; set; }

        [JsonProperty("finYearId")]
        public long FinancialYearId { get; set; }

        [JsonProperty("finYearPeriodId")]
        public long FinancialYearPeriodId { get; set; }

        [JsonProperty("glId")]
        public long GeneralLedgerId { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        [JsonProperty("itemCode", NullValueHandling = NullValueHandling.Ignore)]
        public string ItemCode { get; set; }

        [JsonProperty("itemDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// This holds a raw integer code that AsWorkTaskSpare casts straight to
        /// WorkTaskSpareItemType. C# does not check that cast against the enum's named members, so
        /// an unknown code passes through unchanged.
        /// </summary>
        [JsonProperty("itemType")]
        public int ItemType { get; set; }

        [JsonProperty("lastIssueUnitPrice", NullValueHandling = NullValueHandling.Ignore)]
        public double? LastIssuedUnitPrice { get; set; }

        /// <summary>
        /// Of the two net quantities, only NettQuantityUsed reaches the local model, where it
        /// becomes QuantityUsed.
        /// </summary>
        [JsonProperty("nettQtyReceived")]
        public double NettQuantityReceived { get; set; }

        [JsonProperty("nettQtyUsed")]
        public double NettQuantityUsed { get; set; }

        [JsonProperty("notes", NullValueHandling = NullValueHandling.Ignore)]
        public string Notes { get; set; }

        /// <summary>
        /// This stays nullable through the mapping: AsWorkTaskSpare copies it into ParentServerId
        /// without requiring a value, unlike Id.
        /// </summary>
        [JsonProperty("parentTaskId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ParentTaskId { get; set; }

        [JsonProperty("qtyAvailToUse")]
        public double QuantityAvailableToUse { get; set; }

        [JsonProperty("qtyOrdered")]
        public double QuantityOrdered { get; set; }

        [JsonProperty("qtyReq")]
        public double QuantityRequired { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a payload without requiredOn leaves
        /// DateTime.MinValue here.
        /// </summary>
        [JsonProperty("requiredOn")]
        public DateTime RequiredOn { get; set; }

        [JsonProperty("siteCurrencyId")]
        public long SiteCurrencyId { get; set; }

        [JsonProperty("srcCurrencyCode", NullValueHandling = NullValueHandling.Ignore)]
        public string SourceCurrencyCode { get; set; }

        [JsonProperty("srcCurrencyId")]
        public long SourceCurrencyId { get; set; }

        [JsonProperty("srcToSiteConvRate")]
        public double SourceToSiteConversionRate { get; set; }

        [JsonProperty("srcToSiteConvRateId")]
        public long SourceToSiteConversionRateId { get; set; }

        [JsonProperty("suppCode", NullValueHandling = NullValueHandling.Ignore)]
        public string SupplierCode { get; set; }

        [JsonProperty("suppDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string SupplierDescription { get; set; }

        [JsonProperty("supplierId", NullValueHandling = NullValueHandling.Ignore)]
        public long? SupplierId { get; set; }

        [JsonProperty("unitCode", NullValueHandling = NullValueHandling.Ignore)]
        public string UnitCode { get; set; }

        [JsonProperty("unitDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string UnitDescription { get; set; }

        [JsonProperty("unitId", NullValueHandling = NullValueHandling.Ignore)]
        public long? UnitId { get; set; }

        /// <summary>
        /// This price is in the source currency and is a decimal, unlike the double quantities.
        /// AsWorkTaskSpare copies it unchanged into UnitPrice and sets SourceCurrencyServerId and
        /// SourceCurrencyCode alongside it, so the price's currency stays identified.
        /// </summary>
        [JsonProperty("unitPrice")]
        public decimal UnitPriceInSourceCurrency { get; set; }

        [JsonProperty("whCode", NullValueHandling = NullValueHandling.Ignore)]
        public string WarehouseCode { get; set; }

        [JsonProperty("whDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string WarehouseDescription { get; set; }

        [JsonProperty("warehouseId", NullValueHandling = NullValueHandling.Ignore)]
        public long? WarehouseId { get; set; }

        [JsonProperty("stockItemId", NullValueHandling = NullValueHandling.Ignore)]
        public long? WarehouseItemId { get; set; }

        [JsonProperty("stockItemStockItemCode", NullValueHandling = NullValueHandling.Ignore)]
        public string WarehouseItemStockItemCode { get; set; }

        [JsonProperty("stockItemStockItemDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string WarehouseItemStockItemDescription { get; set; }

        [JsonProperty("woId", NullValueHandling = NullValueHandling.Ignore)]
        public long? WorkOrderId { get; set; }
    #endregion Properties

        #region Methods

        /// <summary>
        /// Id must be present, because Id!.Value throws InvalidOperationException when it is null.
        /// ParentTaskId, SupplierId, UnitId, WarehouseId and WarehouseItemId pass through as
        /// nullable values. ApprovedQuantityRequired becomes QuantityApproved with null turned into
        /// 0, so an approvedQtyReq of 3.5 gives 3.5 and a missing one gives 0.
        /// </summary>
        public WorkTaskSpare AsWorkTaskSpare(int userProfileConnectionId)
            => new WorkTaskSpare
               {
                   UserProfileConnectionId = userProfileConnectionId,
                   ParentServerId = ParentTaskId,
                   ServerId = Id!.Value,
                   QuantityRequired = QuantityRequired,
                   ItemCode = ItemCode,
                   ItemDescription = ItemDescription,
                   ItemType = (WorkTaskSpareItemType)ItemType,
                   SupplierCode = SupplierCode,
                   SupplierDescription = SupplierDescription,
                   SupplierServerId = SupplierId,
                   UnitCode = UnitCode,
                   UnitDescription = UnitDescription,
                   UnitServerId = UnitId,
                   WarehouseCode = WarehouseCode,
                   WarehouseDescription = WarehouseDescription,
                   WarehouseServerId = WarehouseId,
                   UnitPrice = UnitPriceInSourceCurrency,
                   QuantityUsed = NettQuantityUsed,
                   QuantityApproved = ApprovedQuantityRequired ?? 0,
                   WarehouseItemServerId = WarehouseItemId,
                   SourceCurrencyServerId = SourceCurrencyId,
                   SourceCurrencyCode = SourceCurrencyCode
               };

        #endregion Methods
    }
}
