/*
 * Maps string keys, or a type's full name through the generic overloads, to resource loaders. This
 * lets code find strings for a given type and fall back to the platform's default loader when none
 * is registered.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.Core.Platform
{
    public class ResourceLoaderRegistry : IResourceLoaderRegistry
    {
        private readonly Dictionary<string, ResourceLoaderAdapter> _registry;

        public ResourceLoaderRegistry()
        {
            _registry =
                new Dictionary<string, ResourceLoaderAdapter>();
        }

        public void AddResourceLoader<T>(ResourceLoaderAdapter adapter)
        {
            this.AddResourceLoader( typeof(T).FullName, adapter );
        }

        public void AddResourceLoader(string key, ResourceLoaderAdapter adapter)
        {
            // The first adapter registered for a key wins, and later ones for the same key are
            // ignored.
            if( !_registry.ContainsKey( key ) )
            {
                _registry.Add( key, adapter );
            }
        }

        public IResourceLoader FindResourceLoader<T>()
        {
            return this.FindResourceLoader( typeof(T).FullName );
        }

        public IResourceLoader FindResourceLoader(string key)
        {
            if( !string.IsNullOrEmpty( key ) && 
                _registry.ContainsKey( key ) )
            {
                return _registry[key];
            }
            // A null, empty or unregistered key yields the platform-wide loader instead of null.
            return Mxp.Platform.ResourceLoader;
        }
    }
}
