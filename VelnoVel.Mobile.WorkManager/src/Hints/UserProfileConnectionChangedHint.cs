/*
 * Presentation hint with only a view model, get-only and checked with Check.ArgumentNotNull,
 * carrying no data beyond that view model.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class UserProfileConnectionChangedHint : IMxpPresentationHint
    {
        public UserProfileConnectionChangedHint(IMxpViewModel viewModel)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
        }

        public IMxpViewModel ViewModel { get; }
    }
}
