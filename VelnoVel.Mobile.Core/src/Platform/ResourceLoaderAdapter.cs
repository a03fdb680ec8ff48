/*
 * Looks up localized strings from a ResourceManager in a chosen culture and can format them with
 * arguments in that same culture.
 */
using System.Globalization;
using System.Resources;

namespace VelnoVel.Mobile.Core.Platform
{
    public class ResourceLoaderAdapter : IResourceLoader
    {
        public ResourceLoaderAdapter(ResourceManager resourceManager)
        {
            this.ResourceManager = resourceManager;
            // The culture is captured once here, so later changes to the thread's UI culture have
            // no effect unless CurrentLanguage is set.
            this.CurrentLanguage = CultureInfo.CurrentUICulture;
        }

        public ResourceManager ResourceManager { get; }
        
        public CultureInfo CurrentLanguage { get; set; }

        public string this[string resource]
        {
            get { return this.GetString(resource); }
        }
        
        public string GetString(string resource)
        {
            return ResourceManager.GetString(resource, CurrentLanguage);
        }

        public string GetString(string resource, params object[] args)
        {
            var fmt = GetString(resource);
            // A missing or blank string is returned unformatted, because string.Format throws on a
            // null format.
            return string.IsNullOrWhiteSpace(fmt)
                ? fmt
                : string.Format(CurrentLanguage, fmt, args);
        }
    }
}
