using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public partial class MxpFragmentViewPresenter
    {
        /// <summary>
        /// Shows the request's view through the first fragment manager that hosts it; false when none does.
        /// </summary>
        protected virtual bool ShowFragment(NavigationRequest request)
        {
            var mapEntry = request.ResolveMapping();
            var fragmentManager = FindFragmentManager(mapEntry.View);
            if (fragmentManager == null)
                return false;

            Mxp.Logger.Debug("MxpFragmentViewPresenter: Navigating to " + request + "...");
            RunOnUiThread(() => fragmentManager.ShowFragment(request, mapEntry));
            return true;
        }
    }
}
