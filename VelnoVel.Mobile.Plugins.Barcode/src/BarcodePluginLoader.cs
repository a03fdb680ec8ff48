using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.Barcode
{
    /// <summary>
    /// Implementation of the BarcodePluginLoader.
    /// </summary>
    public class BarcodePluginLoader : IMxpPluginLoader
    {
        /// <summary>
        /// Configure plugin.
        /// </summary>
        /// <param name="configuration">Configuration of the plugin.</param>
        public void Configure(IMxpPluginConfiguration configuration)
        {
        }

        /// <summary>
        /// Loads barcode plugin.
        /// </summary>
        /// <param name="pluginLoader">Platform loader instance.</param>
        public void Load(IMxpPluginPlatformLoader pluginLoader)
        {
            // Hands this loader's type to the platform loader, which loads the platform
            // implementation; Configure is empty, so any configuration passed in does not reach
            // it.
            pluginLoader.LoadPluginImpl<BarcodePluginLoader>();
        }
    }
}
