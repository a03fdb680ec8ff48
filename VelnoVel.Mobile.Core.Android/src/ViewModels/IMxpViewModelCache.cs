/*
 * Stores a view model against an Android Bundle and fetches it back from one.
 */
using Android.OS;

namespace VelnoVel.Mobile.Core.ViewModels
{
	public interface IMxpViewModelCache
    {
		void CacheViewModel(
			IMxpViewModel viewModel,
			Bundle bundle);

		IMxpViewModel GetCachedViewModel(Bundle bundle);
    }
}
