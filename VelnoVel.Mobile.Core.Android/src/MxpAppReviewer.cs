using Android.App;
using Android.Content;

namespace VelnoVel.Mobile.Core
{
    /// <summary>
    /// Opens the app's page in the store app so the user can rate it.
    /// </summary>
    public class MxpAppReviewer : IMxpAppReviewer
    {
        public void RateApp(string appStoreId)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appStoreId));
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
