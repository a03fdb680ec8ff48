/*
 * During Load, registers the shared CrossExternalMaps instance as a singleton in Mxp.IoC;
 * Configure does nothing.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using Plugin.ExternalMaps;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public class ExternalMapsPluginLoader : IMxpPluginLoader
	{
		public void Configure(IMxpPluginConfiguration configuration)
		{
		}

		public void Load(IMxpPluginPlatformLoader pluginLoader)
		{
			Mxp.IoC.RegisterSingletonInstance(CrossExternalMaps.Current);
		}
	}
}
