using Android.Content;

namespace VelnoVel.Mobile.Core.Device
{
    public static class IntentExtensions
    {
        /// <summary>
        /// True when an installed app can handle the intent.
        /// </summary>
        public static bool CanResolveActivity(this Intent intent, Context context)
        {
            return intent.ResolveActivity(context.PackageManager) != null;
        }
    }
}
