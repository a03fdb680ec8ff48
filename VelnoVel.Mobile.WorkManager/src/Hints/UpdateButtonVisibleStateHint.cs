using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Hint to signal a change to the caller view model.
    /// </summary>
    public class UpdateButtonVisibleStateHint : IMxpPresentationHint
    {
        /// <summary>
        /// Carries no payload; it only names the view model whose button visibility should be
        /// refreshed.
        /// </summary>
        public UpdateButtonVisibleStateHint(IMxpViewModel viewModel)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
        }

        public IMxpViewModel ViewModel { get; private set; }
    }
}
