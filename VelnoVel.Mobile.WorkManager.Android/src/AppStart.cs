/*
 * Starts the app by passing any launch arguments to the injected navigation service, which opens
 * the first view.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager
{
	internal class AppStart : IMxpAppStart
    {
	    public AppStart(IAppNavigationService navigationService)
	    {
		    NavigationService = navigationService;
	    }

	    private IAppNavigationService NavigationService { get; }

	    public void Start(object args = null)
	    {
		    NavigationService.NavigateToFirstView(args);
	    }
	}
}
