/*
 * Registers ResourceLoaderAdapter instances under a type or string key and returns an
 * IResourceLoader for that key.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public interface IResourceLoaderRegistry
    {
        void AddResourceLoader<T>(ResourceLoaderAdapter adapter);
        void AddResourceLoader(string key, ResourceLoaderAdapter adapter);
        IResourceLoader FindResourceLoader<T>();
        IResourceLoader FindResourceLoader(string key);
    }
}
