using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Parameters of SparesViewModel.AddSpareCommand, which reads them back as the
    /// WorkTaskSpareItemType of the spare to add.
    /// </summary>
    public static class TaskSpareCreation
    {
        public const int Stock = (int)WorkTaskSpareItemType.StockItem;
        public const int NonStock = (int)WorkTaskSpareItemType.CodedNonStockItem;
        public const int Direct = (int)WorkTaskSpareItemType.DirectPurchaseItem;
        public const int Contractor = (int)WorkTaskSpareItemType.ContractorItem;
    }
}
