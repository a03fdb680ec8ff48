/*
 * Platform side of plugin loading, producing the IMxpPlugin for a loader type T.
 */
namespace VelnoVel.Mobile.Core.Plugins
{
    public interface IMxpPluginPlatformLoader
    {
        IMxpPlugin LoadPluginImpl<T>()
            where T : IMxpPluginLoader;
    }
}
