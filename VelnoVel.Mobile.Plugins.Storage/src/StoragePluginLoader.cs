/*
 * Storage plugin loader: Configure does nothing, and Load passes this loader type to the platform
 * loader's LoadPluginImpl.
 */
using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.Storage
{
    public class StoragePluginLoader : IMxpPluginLoader
    {
        public void Configure(IMxpPluginConfiguration configuration)
        {
        }

        public void Load(IMxpPluginPlatformLoader pluginLoader)
        {
            pluginLoader.LoadPluginImpl<StoragePluginLoader>();
        }
    }
}
