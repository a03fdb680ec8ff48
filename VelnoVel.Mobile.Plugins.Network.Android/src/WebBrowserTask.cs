/*
 * Opens an absolute http or https URL with an Android view intent; any other input gets an
 * invalid-URL notification and starts nothing.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.Plugins.Network.Resources;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// Opens a web page with the browser app (a view intent started from the application).
    /// </summary>
    public class WebBrowserTask : IWebBrowserTask
    {
        public Task<Notification> LaunchUrlAsync(string url)
        {
            var results = new Notification();
            if (!System.Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps))
            {
                results.Add(new NotificationItem(AppResources.UrlInvalid));
                return Task.FromResult(results);
            }

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
            return Task.FromResult(results);
        }
    }
}
