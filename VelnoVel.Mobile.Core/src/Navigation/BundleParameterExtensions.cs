namespace VelnoVel.Mobile.Core.Navigation
{
    public static class BundleParameterExtensions
    {
        /// <summary>
        /// Writes the parameter into this bundle and returns the same bundle, so parameters can be chained.
        /// </summary>
        public static IMxpBundle WithParameter(this IMxpBundle bundle, string key, object value)
        {
            bundle.Write(key, value);
            return bundle;
        }
    }
}
