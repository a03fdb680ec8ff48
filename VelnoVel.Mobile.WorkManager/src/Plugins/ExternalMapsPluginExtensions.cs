/*
 * Resolves the external maps service from Mxp.IoC as an IDevice extension;
 * ExternalMapsPluginLoader registers that service.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using Plugin.ExternalMaps.Abstractions;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public static class ExternalMapsPluginExtensions
	{
		public static IExternalMaps Maps(this IDevice device)
		{
			return Mxp.IoC.Resolve<IExternalMaps>();
		}
	}
}
