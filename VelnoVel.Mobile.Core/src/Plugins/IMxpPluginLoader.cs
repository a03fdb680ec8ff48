/*
 * Loader contract that receives a platform loader in Load and a plugin configuration in Configure.
 */
namespace VelnoVel.Mobile.Core.Plugins
{
    public interface IMxpPluginLoader
    {
        void Load(IMxpPluginPlatformLoader pluginLoader);
        void Configure(IMxpPluginConfiguration configuration);
    }
}
