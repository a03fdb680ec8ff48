/*
 * Presentation hint that carries a view model and a wizard step number for work order creation.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class WorkOrderCreateWizardStepHint : IMxpPresentationHint
    {
        public WorkOrderCreateWizardStepHint(IMxpViewModel viewModel, int step)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            // Any int is accepted, including negative values.
            Step = step;
        }

        public IMxpViewModel ViewModel { get; private set; }
        public int Step { get; set; }
    }
}
