/*
 * Gives access to the navigation service from platform services; the instance is resolved from the
 * IoC container on each call.
 */
using MvvmCross.Logging;
using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Platform
{
    public static class PlatformExtensions
    {
        public static INavigationService NavigationService(this IPlatformServices platformServices)
        {
            return Mxp.IoC.Resolve<INavigationService>();
        }
    }
}
