using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public enum WorkTaskSpareItemType
    {
        StockItem,
        CodedNonStockItem,
        DirectPurchaseItem,
        ContractorItem,
        TravelItem,
        AdHocItem
    }
}
