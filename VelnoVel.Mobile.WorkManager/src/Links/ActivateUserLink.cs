using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Links;

namespace VelnoVel.Mobile.WorkManager.Links
{
    /// <summary>
    /// A user activation link ("activate"): the server connection and the user to set up on this
    /// device. The app is started with it, and the profile and connection screens are filled from
    /// it; it travels in navigation bundles as JSON.
    /// </summary>
    public class ActivateUserLink : IMxpAppLink
    {
        public string ActivationCode { get; set; }

        public string Connection { get; set; }

        public string ConnectionName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ServerUrl { get; set; }

        public string User { get; set; }

        public string Path => Constants.AppLinks.Activate;

        public bool Matches(object link)
        {
            return link is IMxpAppLink appLink && appLink.Path == Path;
        }

        /// <summary>
        /// Starts the app's first screen from the activation.
        /// </summary>
        public bool Handle(object link)
        {
            if (!Matches(link))
            {
                return false;
            }

            Mxp.App.NavigationService().NavigateToFirstView(link);
            return true;
        }
    }
}
