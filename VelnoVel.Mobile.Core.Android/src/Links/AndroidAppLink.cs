/*
 * Wraps an Android Intent as an app link keyed by its action; two links match only when both
 * intents carry data with the same host.
 */
using Android.Content;

namespace VelnoVel.Mobile.Core.Links
{
    /// <summary>
    /// Android specific application link
    /// </summary>
    public class AndroidAppLink : MxpAppLink
    {
        public AndroidAppLink(Intent url) : base(url.Action)
        {
            Intent = url;
        }

        public Intent Intent { get; }

        public override bool Matches(object link)
        {
            // A non-Intent argument, or missing data on either side, never matches.
            if (link is Intent intent && intent.Data != null && Intent.Data != null && intent.Data.Host == Intent.Data.Host)
            {
                return true;
            }
            return false;
        }
    }
}
