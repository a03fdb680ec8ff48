using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    /// <summary>
    /// Plugin entry point. Configure takes no settings, and Load registers the platform
    /// implementation.
    /// </summary>
    public class PdfPluginLoader : IMxpPluginLoader
    {
        /// <summary>
        /// Configure this plugin. Does nothing.
        /// </summary>
        /// <param name="configuration">The plugin configuration.</param>
        public void Configure(IMxpPluginConfiguration configuration)
        {
            
        }

        /// <summary>
        /// Load this plugin.
        /// </summary>
        /// <param name="pluginLoader">THe plugin platform loader.</param>
        public void Load(IMxpPluginPlatformLoader pluginLoader)
        {
            // load implemenation
            pluginLoader.LoadPluginImpl<PdfPluginLoader>();
        }
    }
}
