// Stands in for Xamarin.Essentials.Platform on Android (NuGet's Xamarin.Essentials 1.8.1 throws on net10.0 and has no Android Platform members).
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The application given to Init.</summary>
        public static Context AppContext { get; private set; }

        public static void Init(Application application)
        {
            AppContext = application;
        }

        /// <summary>
        /// Hands on the answers to permission requests made through Essentials; none are made
        /// by the app, so no request waits on them.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
