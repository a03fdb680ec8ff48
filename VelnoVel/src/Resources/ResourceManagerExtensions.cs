using System.Resources;

namespace VelnoVel.Resources
{
    /// <summary>
    /// Lookups that turn a missing resource manifest into null or false instead of an exception.
    /// </summary>
    public static class ResourceManagerExtensions
    {
        /// <summary>
        /// Trys to get the string.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="resourceName">Name of the resource.</param>
        /// <returns>The string at the specified resource,
        /// or <c>null</c> if the string does not exist.</returns>
        public static string TryGetString(this ResourceManager resourceManager, string resourceName)
        {
            try
            {
                return resourceManager.GetString(resourceName);
            }
            catch (MissingManifestResourceException)
            {
                //There is no string at the specified resource
            }
            return null;
        }

        /// <summary>
        /// Trys to get the string.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="resourceString">The resource string.</param>
        /// <returns><c>true</c> if the string exists at the specified resource,
        /// <c>false</c> otherwise.</returns>
        public static bool TryGetString(this ResourceManager resourceManager, string resourceName, out string resourceString)
        {
            resourceString = null;
            try
            {
                resourceString = resourceManager.GetString(resourceName);

            }
            catch (MissingManifestResourceException)
            {
                //There is no string at the specified resource
            }

            return resourceString != null;
        }

    }
}
