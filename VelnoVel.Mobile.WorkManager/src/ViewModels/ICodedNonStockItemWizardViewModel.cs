/*
 * Declares a wizard that is also its own step and exposes a WorkTaskSpare. Three lookup commands
 * pick the coded non-stock item, the warehouse and the supplier, and a fourth clears the lookup
 * result. The picked values, search phrases, nullable required quantity and nullable item cost are
 * read back. WorkOrder is the only settable property.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ICodedNonStockItemWizardViewModel : IMxpWizardViewModel, IMxpWizardStepViewModel
    {
        IMvxCommand ClearLookupResultCommand { get; }
        IMvxCommand LookupCodedNonStockItemCommand { get; }
        IMvxCommand LookupWarehouseCommand { get; }
        IMvxCommand LookupSupplierCommand { get; }
        WorkTaskSpare Spare { get; }
        string CodedNonStockItemSearchPhrase { get; }
        LookupWarehouse Warehouse { get; }
        LookupSupplier Supplier { get; }
        LookupCodedNonStockItem CodedNonStockItem { get; }
        string WareHouseSearchPhrase { get; }

        WorkOrder WorkOrder { get; set; }

        double? QuantityRequired { get; }

        decimal? ItemCost { get; }
    }
}
