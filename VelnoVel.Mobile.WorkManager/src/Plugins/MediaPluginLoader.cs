/*
 * During Load, registers the shared CrossMedia instance as a singleton in Mxp.IoC; Configure does
 * nothing.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using Plugin.Media;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public class MediaPluginLoader : IMxpPluginLoader
	{
		public void Configure(IMxpPluginConfiguration configuration)
		{
		}

		public void Load(IMxpPluginPlatformLoader pluginLoader)
		{
			Mxp.IoC.RegisterSingletonInstance(CrossMedia.Current);
		}
	}
}
