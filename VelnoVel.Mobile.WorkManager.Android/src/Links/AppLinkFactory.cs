using Android.Content;
using VelnoVel.Mobile.Core.Links;

namespace VelnoVel.Mobile.WorkManager.Links
{
    /// <summary>
    /// Makes the app's links from the intents it is started with: the activation link
    /// "&lt;DataScheme&gt;://activate?ServerUrl=...&amp;Connection=...", one query parameter per link property.
    /// Any other intent gives no link.
    /// </summary>
    public class AppLinkFactory : AndroidAppLinkFactory
    {
        protected override IMxpAppLink CreateLink(Intent intent)
        {
            var data = intent.Data;
            if (data == null || data.Scheme != Constants.AppLinks.DataScheme || data.Host != Constants.AppLinks.Activate)
            {
                return null;
            }

            return new ActivateUserLink
            {
                ActivationCode = data.GetQueryParameter(nameof(ActivateUserLink.ActivationCode)),
                Connection = data.GetQueryParameter(nameof(ActivateUserLink.Connection)),
                ConnectionName = data.GetQueryParameter(nameof(ActivateUserLink.ConnectionName)),
                FirstName = data.GetQueryParameter(nameof(ActivateUserLink.FirstName)),
                LastName = data.GetQueryParameter(nameof(ActivateUserLink.LastName)),
                ServerUrl = data.GetQueryParameter(nameof(ActivateUserLink.ServerUrl)),
                User = data.GetQueryParameter(nameof(ActivateUserLink.User))
            };
        }
    }
}
