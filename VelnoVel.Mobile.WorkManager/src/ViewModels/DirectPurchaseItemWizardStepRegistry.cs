/*
 * Lists the four steps of the direct purchase item wizard, each with a view key and a resource
 * title, in a fixed order. The constants give each step's index in that list, so view models can
 * test CurrentStepIndex by name.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class DirectPurchaseItemWizardStepRegistry : MxpWizardStepRegistry
    {
        /// <summary>
        /// Each value must equal the position of its step in WizardSteps: Description 0, Supplier
        /// 1, QuantityRequired 2, ItemCost 3.
        /// </summary>
        public const int StepDirectPurchaseItemWizardDescription = 0;
        public const int StepDirectPurchaseItemWizardItemCost = 3;
        public const int StepDirectPurchaseItemWizardQuantityRequired = 2;
        public const int StepDirectPurchaseItemWizardSupplier = 1;

        public DirectPurchaseItemWizardStepRegistry()
        {
            WizardSteps = new List<MxpWizardStepInfo>
            {
                new MxpWizardStepInfo("DirectPurchaseItemWizardDescription",Resources.AppResources.DirectPurchaseItem),
                new MxpWizardStepInfo("DirectPurchaseItemWizardSupplier",Resources.AppResources.LabelSupplier),
                new MxpWizardStepInfo("DirectPurchaseItemWizardQuantityRequired",Resources.AppResources.TitleQuantityRequired),
                new MxpWizardStepInfo("DirectPurchaseItemWizardItemCost",Resources.AppResources.ItemCost)
            };
        }
    }
}
