using System;
using System.Reflection;
using System.Resources;

namespace VelnoVel.Resources
{
    /// <summary>
    /// Builds a short-lived resource manager for each call to read one string from a type's
    /// assembly.
    /// </summary>
    internal static class ResourceStringLoader
    {
        /// <summary>
        /// Loads a string from the assembly of a specified type using the specified resource name only if the string exists.
        /// </summary>
        /// <typeparam name="TResourceManager">The type of the resource manager.</typeparam>
        /// <param name="type">The explicit assembly type.</param>
        /// <param name="resourceName">The resource name.</param>
        /// <returns>The string value of the specified resource.</returns>
        public static string LoadString<TResourceManager>(Type type, string resourceName) where TResourceManager : ResourceManager
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                throw new ArgumentNullException("resourceName");
            }

            return LoadAssemblyString<TResourceManager>(type.GetTypeInfo().Assembly,
                                                        type.FullName, resourceName) ?? string.Empty;
        }

        /// <summary>
        /// Loads a string using the specified resource name and base name only if the string exists.
        /// </summary>
        /// <typeparam name="TResourceManager">The type of the resource manager.</typeparam>
        /// <param name="asm">The ASM.</param>
        /// <param name="baseName">The base name.</param>
        /// <param name="resourceName">The resource name.</param>
        /// <returns>The string at the specified resource,
        /// or <c>null</c> if the string does not exist.</returns>
        public static string LoadAssemblyString<TResourceManager>(Assembly asm, string baseName, string resourceName)
            where TResourceManager : ResourceManager
        {
            return
                (typeof(TResourceManager) == typeof(MyResourceManager)
                     ? new MyResourceManager(baseName, asm)
                     : new ResourceManager(baseName, asm)).TryGetString(resourceName);
        }
    }
}
