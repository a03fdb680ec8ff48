/*
 * Resolves the messaging service from Mxp.IoC as an IDevice extension.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using Plugin.Messaging;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public static class MessagingPluginExtensions
	{
		public static IMessaging Messaging(this IDevice device)
		{
			return Mxp.IoC.Resolve<IMessaging>();
		}
	}
}
