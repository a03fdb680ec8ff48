/*
 * During Load, registers the shared CrossMessaging instance as a singleton in Mxp.IoC; Configure
 * does nothing.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using Plugin.Messaging;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public class MessagingPluginLoader : IMxpPluginLoader
	{
		public void Configure(IMxpPluginConfiguration configuration)
		{
		}

		public void Load(IMxpPluginPlatformLoader pluginLoader)
		{
			Mxp.IoC.RegisterSingletonInstance(CrossMessaging.Current);
		}
	}
}
