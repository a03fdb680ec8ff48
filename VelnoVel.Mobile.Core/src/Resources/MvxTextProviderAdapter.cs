/*
 * Adapts the registered resource loaders to MvvmCross's text provider interface. Every lookup goes
 * through TryGetText, which builds a resource name from the keys, asks the registry for a loader
 * and reads the string by name. Any exception becomes a null result instead of propagating. The
 * formatting overloads build on this and treat null or empty text as not found.
 */
using System;
using System.Globalization;
using MvvmCross.Localization;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core.Resources
{
    /// <summary>
    /// OnvPCL Localization services.
    /// </summary>
    public class MvxTextProviderAdapter : IMvxTextProvider
    {
        public MvxTextProviderAdapter(IResourceLoaderRegistry resourceRegistry)
        {
            ResourceLoaderRegistry = resourceRegistry;
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            string textValue;
            TryGetText(out textValue, namespaceKey, typeKey, name);
            return textValue;
        }

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            var text = GetText(namespaceKey, typeKey, name);
            // Missing text is returned unformatted, so String.Format never receives null.
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }
            return String.Format(CultureInfo.InvariantCulture, text, formatArgs);
        }

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
        {
            try
            {
                var resourceName = String.Empty;
                if (!String.IsNullOrEmpty(typeKey) && !String.IsNullOrEmpty(namespaceKey))
                {
                    // Example: namespace "App.Core" and type "Strings" give "App.Core.Strings".
                    // With one key that key is used alone; with neither, the name stays empty.
                    resourceName = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", namespaceKey, typeKey);
                }
                else if (!String.IsNullOrEmpty(namespaceKey))
                {
                    resourceName = namespaceKey;
                }
                else if (!String.IsNullOrEmpty(typeKey))
                {
                    resourceName = typeKey;
                }

                var resourceLoader = ResourceLoaderRegistry.FindResourceLoader(resourceName);
                textValue = resourceLoader.GetString(name);
                return true;
            }
            catch (Exception)
            {
                textValue = null;
                return false;
            }
        }

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            textValue = GetText(namespaceKey, typeKey, name, formatArgs);
            // The unformatted overload returns true whenever the loader call succeeds, even for
            // empty text; this one succeeds only for non-empty text.
            return !string.IsNullOrEmpty(textValue);
        }

        private IResourceLoaderRegistry ResourceLoaderRegistry { get; }
    }
}
