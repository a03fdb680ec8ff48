using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Navigation
{
    /// <summary>
    /// Defines a invisible "page name" token for "going back" .
    /// </summary>
    public class GoBackNavigationRequest : NavigationRequest
    {
        /// <summary>
        /// A fixed key used as a token for "go back" rather than a real page name.
        /// </summary>
        public static GoBackNavigationRequest Empty()
        {
            return new GoBackNavigationRequest("__GOBACK__");
        }

        public GoBackNavigationRequest(string key) : base(key)
        {
        }
    }
}
