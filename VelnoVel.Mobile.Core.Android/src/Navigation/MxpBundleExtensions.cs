using Android.OS;

namespace VelnoVel.Mobile.Core.Navigation
{
    /// <summary>
    /// View Model state serialization and deserialization uility methods.
    /// </summary>
    public static class MxpBundleExtensions
    {
        /// <summary>
        /// The Android Extras key name for the serialized Mxp BundleState dictionary.
        /// </summary>
        private const string ExtrasKey = "MxpState";

        /// <summary>
        /// Deserializes the <see cref="Bundle"/> extras that was stored with the key <see cref="ExtrasKey"/> to an <see cref="IMxpBundle"/>.
        /// </summary>
        /// <param name="bundle">The bundle</param>
        /// <returns>An <see cref="IMxpBundle"/></returns>
        public static IMxpBundle LoadStateBundle(this Bundle bundle)
        {
            // A null bundle and a missing or empty value both give null, so callers must handle
            // having no state.
            if (bundle == null)
            {
                return null;
            }

            var value = bundle.GetString(ExtrasKey);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // The size is in whole kilobytes rounded down, for example 3000 characters logs as 2K.
            Mxp.Logger.Info($"Mxp: Loading ViewModel BundleState; Size={value.Length / 1024}K");
            var data = new MxpStringDictionarySerializer().Read(value);
            return new MxpBundle(data);
        }

        /// <summary>
        /// Serializes the <see cref="IMxpBundle"/> to the <see cref="Bundle"/> extras with the key <see cref="ExtrasKey"/>.
        /// </summary>
        /// <param name="savedState">The state to serialize</param>
        /// <param name="bundle">The bundle to store the serialized value in</param>
        public static void SaveStateBundle(this IMxpBundle savedState, Bundle bundle)
        {
            if (savedState == null)
            {
                return;
            }

            // Empty state is not written at all, so LoadStateBundle later returns null instead of
            // an empty bundle.
            if (savedState.Data.Count == 0)
            {
                return;
            }

            var value = new MxpStringDictionarySerializer().Write(savedState.Data);
            Mxp.Logger.Info($"Mxp: Writing ViewModel BundleState; Size={value.Length / 1024}K");
            bundle.PutString(ExtrasKey, value);
        }
    }
}
