using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    /// <summary>
    /// Loads the platform's signature pad plugin, which takes its configuration itself.
    /// </summary>
    public class SignaturePadPluginLoader : IMxpPluginLoader
    {
        public void Configure(IMxpPluginConfiguration configuration)
        {
        }

        public void Load(IMxpPluginPlatformLoader pluginLoader)
        {
            pluginLoader.LoadPluginImpl<SignaturePadPluginLoader>();
        }
    }
}
