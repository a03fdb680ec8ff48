/*
 * Hands one view model from the code that starts a view to the view that reads it back. A running
 * counter is stamped into the bundle so the two sides can be matched. Example: caching A stamps 1
 * and caching B stamps 2; reading with A's bundle then compares 1 with 2 and returns null.
 */
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core.ViewModels
{
    public class MxpViewModelCache : IMxpViewModelCache
    {
        private const string ExtrasKey = "MxpViewModelCache";

        private int _viewModelCount;
        private IMxpViewModel _cachedViewModel;

        public void CacheViewModel(IMxpViewModel viewModel, Android.OS.Bundle bundle)
        {
            // The counter advances even for a null view model, so caching null also invalidates
            // any earlier stamp.
            _viewModelCount++;
            _cachedViewModel = viewModel;
            if (viewModel == null)
                return;

            Mxp.Logger.Debug("Mxp: Caching ViewModel (" + viewModel.GetType().Name + ")...");
            // The bundle must be non-null whenever the view model is non-null.
            bundle.PutInt(ExtrasKey, _viewModelCount);
        }

        public IMxpViewModel GetCachedViewModel(Android.OS.Bundle bundle)
        {
            var cachedViewModel = _cachedViewModel;
            // The slot is cleared before any check, so a second read, or a read with a null
            // bundle, loses the model for good.
            _cachedViewModel = null;
            if (bundle == null)
                return null;

            if (cachedViewModel != null && bundle.GetInt(ExtrasKey) == _viewModelCount)
            {
                Mxp.Logger.Debug("Mxp: Got ViewModel (" + cachedViewModel.GetType().Name + ") from cache");
                return cachedViewModel;
            }

            return null;
        }
    }
}
