using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Navigation
{
    /// <summary>
    /// Hands requests to the registered view presenter: Close for a GoBackNavigationRequest, Show otherwise. A request
    /// the presenter does not handle is logged.
    /// </summary>
    public class NavigationService : INavigationService
    {
        public void Navigate(NavigationRequest request)
        {
            Check.ArgumentNotNull(request, nameof(request));
            var presenter = Mxp.IoC.Resolve<IMxpViewPresenter>();

            Mxp.Logger.Debug("Mxp: Navigate " + request);
            var handled = request is GoBackNavigationRequest goBack
                ? presenter.Close(goBack)
                : presenter.Show(request);
            if (!handled)
            {
                Mxp.Logger.Warn("Mxp: Navigation request not handled " + request);
            }
        }
    }
}
