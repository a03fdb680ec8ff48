/*
 * Contract for a wizard that also serves as its own wizard step, exposing the spare, supplier,
 * unit price and quantity for a direct purchase item on a settable WorkOrder.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IDirectPurchaseItemWizardViewModel : IMxpWizardViewModel, IMxpWizardStepViewModel
    {
        IMvxCommand ClearLookupResultCommand { get; }

        /// <summary>
        /// Nullable, so a missing quantity or price can be represented.
        /// </summary>
        double? QuantityRequired { get; }
        WorkTaskSpare Spare { get; }
        LookupSupplier Supplier { get; }
        decimal? UnitPrice { get; }
        WorkOrder WorkOrder { get; set; }

        IMvxCommand LookupUnitOfMeasurementCommand { get; }
    }
}
