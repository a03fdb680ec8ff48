/*
 * Looks up strings from a ResourceManager under a settable CurrentLanguage; the indexer and
 * GetString fetch by name, and one overload takes format arguments.
 */
using System.Globalization;
using System.Resources;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IResourceLoader
    {
        ResourceManager ResourceManager { get; }
        CultureInfo CurrentLanguage { get; set; }

        string GetString(string resource);

        string GetString(string resource, params object[] args);

        string this[string resource] { get; }
    }
}
