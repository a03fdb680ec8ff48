/*
 * During Load, registers the shared CrossGeolocator instance as a singleton in Mxp.IoC; Configure
 * does nothing.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using Plugin.Geolocator;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public class LocationPluginLoader : IMxpPluginLoader
	{
		public void Configure(IMxpPluginConfiguration configuration)
		{
		}

		public void Load(IMxpPluginPlatformLoader pluginLoader)
		{
			Mxp.IoC.RegisterSingletonInstance(CrossGeolocator.Current);
		}
	}
}
