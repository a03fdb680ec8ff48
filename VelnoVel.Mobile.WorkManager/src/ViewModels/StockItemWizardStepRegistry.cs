/*
 * Defines the three steps of the add-stock-item wizard: warehouse, then stock item, then quantity
 * required.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Core.ViewModels;
    using Resources;

    public class StockItemWizardStepRegistry : MxpWizardStepRegistry
    {
        #region  Constants

        /// <summary>
        /// Each constant is the index of its step in WizardSteps, so the list order below must
        /// match them. CanStepNext and ClearLookupResult branch on these values.
        /// </summary>
        public const int StepStockItemWizardWarehouse = 0;
        public const int StepStockItemWizardStockItem = 1;
        public const int StepStockItemWizardQuantityRequired = 2;

        #endregion

        #region  Constructors

        public StockItemWizardStepRegistry()
        {
            WizardSteps = new System.Collections.Generic.List<MxpWizardStepInfo>
                {
                    new MxpWizardStepInfo("StockItemWizardWarehouse", AppResources.TitleWarehouses),
                    new MxpWizardStepInfo("StockItemWizardStockItem", AppResources.TypeStockItem),
                    new MxpWizardStepInfo("StockItemWizardQuantityRequired", AppResources.TitleQuantityRequired),
                };
        }

        #endregion
    }
}
