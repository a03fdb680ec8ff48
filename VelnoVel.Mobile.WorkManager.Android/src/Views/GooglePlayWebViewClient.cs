using System;
using Android.Content;
using Android.Webkit;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// Keeps help pages inside the web view, but hands Google Play links (market: or play.google.com) to the device,
    /// which opens them in the store app.
    /// </summary>
    public class GooglePlayWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (!IsGooglePlayLink(url))
            {
                return false;
            }

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            intent.AddFlags(ActivityFlags.NewTask);
            view.Context.StartActivity(intent);
            return true;
        }

        private static bool IsGooglePlayLink(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                   (uri.Scheme == "market" || string.Equals(uri.Host, "play.google.com", StringComparison.OrdinalIgnoreCase));
        }
    }
}
