using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core.Navigation
{
    /// <summary>
    /// View Model navigation utility functions.
    /// </summary>
    public static class NavigationExtensions
    {
        /// <summary>
        /// The Android Extras key name for the serialized <see cref="NavigationRequest"/>.
        /// </summary>
        public const string ExtrasLaunchDataKey = "MxpLaunchData";

        /// <summary>
        /// The fragment navigation flags key name.
        /// </summary>
        public const string FragmentNavigationFlags = "MxpNavigationFlags";

        /// <summary>
        /// Writes this <see cref="NavigationRequest"/> with supported navigation services to the specified <see cref="Intent"/>.
        /// </summary>
        /// <param name="intent">The <see cref="Intent"/> to write the request to.</param>
        /// <param name="request">The <see cref="NavigationRequest"/></param>
        public static void AddNavigationRequest(this Intent intent, NavigationRequest request)
        {
            var json = Mxp.IoC.Resolve<INavigationSerializer>().WriteRequest(request);
            intent.PutExtra(ExtrasLaunchDataKey, json);
        }

        /// <summary>
        /// Writes this <see cref="NavigationRequest"/> to the specified <see cref="Fragment"/>'s arguments.
        /// </summary>
        /// <param name="fragment">The <see cref="Fragment"/> to write the request to.</param>
        /// <param name="request">The <see cref="NavigationRequest"/></param>
        public static void AddNavigationRequest(this Fragment fragment, NavigationRequest request)
        {
            // This replaces any existing arguments and does not merge with them.
            fragment.Arguments = request.ToArgumentsBundle();
        }

        /// <summary>
        /// Creates a new <see cref="Bundle"/> with the Android Extras key name for the serialized <see cref="NavigationRequest"/> from this request.
        /// </summary>
        /// <returns></returns>
        public static Bundle ToArgumentsBundle(this NavigationRequest request)
        {
            var data = Mxp.IoC.Resolve<INavigationSerializer>().WriteRequest(request);
            var bundle = new Bundle();
            bundle.PutString(ExtrasLaunchDataKey, data);
            return bundle;
        }

        /// <summary>
        /// Reads the <see cref="NavigationRequest"/> from the <see cref="Intent"/>'s <see cref="Intent.Extras"/>.
        /// </summary>
        /// <returns>The <see cref="NavigationRequest"/> or null if not found</returns>
        public static NavigationRequest GetNavigationRequest(this Intent intent)
        {
            // Unlike the fragment overload, this one requires Extras, and throws when the intent
            // has none.
            Check.ArgumentNotNull(intent.Extras, "intent.Extras");

            var data = intent.Extras.GetString(ExtrasLaunchDataKey);
            if (data == null)
            {
                return null;
            }

            var request = Mxp.IoC.Resolve<INavigationSerializer>()
                .ReadRequest(data);
            return request;
        }

        /// <summary>
        /// Reads the <see cref="NavigationRequest"/> from the <see cref="Fragment"/>'s <see cref="Fragment.Arguments"/>.
        /// </summary>
        /// <returns>The <see cref="NavigationRequest"/> or null if not found</returns>
        public static NavigationRequest GetNavigationRequest(this Fragment fragment)
        {
            // The null-conditional accepts a fragment that has no arguments, and returns null in
            // that case.
            var data = fragment.Arguments?.GetString(ExtrasLaunchDataKey);
            if (data == null)
            {
                return null;
            }

            var request = Mxp.IoC.Resolve<INavigationSerializer>()
                .ReadRequest(data);
            return request;
        }
    }
}
