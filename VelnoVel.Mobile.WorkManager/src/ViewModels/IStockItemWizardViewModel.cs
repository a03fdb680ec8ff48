/*
 * Contract for a stock item wizard that serves as its own step. Stock item and warehouse are each
 * looked up through their own command, with search phrases and results exposed read-only. The
 * quantity is nullable and the WorkOrder is settable.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IStockItemWizardViewModel : IMxpWizardViewModel, IMxpWizardStepViewModel
    {
        IMvxCommand ClearLookupResultCommand { get; }
        IMvxCommand LookupStockItemCommand { get; }
        IMvxCommand LookupWarehouseCommand { get; }
        WorkTaskSpare Spare { get; }
        string StockItemSearchPhrase { get; }
        LookupWarehouse Warehouse { get; }
        StockItem StockItem { get; }
        string WareHouseSearchPhrase { get; }
        WorkOrder WorkOrder { get; set; }
        double? QuantityRequired { get; }
    }
}
