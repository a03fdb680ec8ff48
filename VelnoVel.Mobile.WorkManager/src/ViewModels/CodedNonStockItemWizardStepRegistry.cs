/*
 * Lists the five steps of the coded non-stock item wizard in display order, each with a string key
 * and a localized title, and exposes index constants so the view model can test which step is
 * current.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class CodedNonStockItemWizardStepRegistry : MxpWizardStepRegistry
    {
        /// <summary>
        /// Each constant must equal its step's position in WizardSteps; reordering the list without
        /// renumbering would make the view model's per-step checks and clears act on the wrong
        /// step.
        /// </summary>
        public const int StepCodedNonStockItemWizardWarehouse = 0;
        public const int StepCodedNonStockItemWizardCodedNonStockItem = 1;
        public const int StepCodedNonStockItemWizardSupplier = 2;
        public const int StepCodedNonStockItemWizardQuantityRequired = 3;
        public const int StepCodedNonStockItemWizardItemCost = 4;

        public CodedNonStockItemWizardStepRegistry()
        {
            WizardSteps = new List<MxpWizardStepInfo>
            {
                new MxpWizardStepInfo(
                    "CodedNonStockItemWizardWarehouse",
                    AppResources.TitleWarehouses),
                new MxpWizardStepInfo(
                    "CodedNonStockItemWizardCodedNonStockItem",
                    AppResources.CodedNonStockItem),
                new MxpWizardStepInfo(
                    "CodedNonStockItemWizardSupplier",
                    AppResources.LabelSupplier),
                new MxpWizardStepInfo(
                    "CodedNonStockItemWizardQuantityRequired",
                    AppResources.TitleQuantityRequired),
                new MxpWizardStepInfo(
                    "CodedNonStockItemWizardItemCost",
                    AppResources.ItemCost)
            };
        }
    }
}
