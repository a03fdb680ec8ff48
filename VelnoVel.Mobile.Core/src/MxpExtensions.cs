/*
 * Reflection and casting helpers. The build tag is read from the BuildTagAttribute on the type's
 * assembly, with "DEV" when it is absent, and Cast views an app or settings object as a concrete
 * subtype.
 */
using System;
using System.Reflection;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
namespace VelnoVel.Mobile.Core
{
    public static class MxpExtensions
	{
		public static string GetBuildTagAttributeValue(this Type type)
		{
			BuildTagAttribute customAttribute = type.GetTypeInfo().Assembly.GetCustomAttribute<BuildTagAttribute>();
			if (customAttribute == null)
			{
				return "DEV";
			}
			return customAttribute.Tag;
		}
		public static T Cast<T>(this IMxpApp app) where T : IMxpApp
		{
			// Throws InvalidCastException when the instance is not a T.
			return (T)((object)app);
		}
		public static T Cast<T>(this IMxpAppSettings settings) where T : IMxpAppSettings
		{
			return (T)((object)settings);
		}
	}
}
