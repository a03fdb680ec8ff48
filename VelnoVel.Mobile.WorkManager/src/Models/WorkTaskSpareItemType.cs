using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    /// <summary>
    /// The entity value is the item type the server takes and sends (ExpressFeedbackService sends it on insert).
    /// </summary>
    public enum WorkTaskSpareItemType
    {
        [EntityValue(0)] StockItem,
        [EntityValue(1)] CodedNonStockItem,
        [EntityValue(2)] DirectPurchaseItem,
        [EntityValue(3)] ContractorItem,
        [EntityValue(4)] TravelItem,
        [EntityValue(5)] AdHocItem
    }
}
