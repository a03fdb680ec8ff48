using System;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Static access to the running platform: the container and the services registered in it. A service that is not
	/// registered yet reads as null, except Logger, which falls back to a logger that writes once a log provider is set.
	/// </summary>
	public static class Mxp
	{
		private static readonly ILogger FallbackLogger = LogProvider.GetLogger("Mxp");

		public static IocContainer IoC { get; private set; }

		/// <summary>
		/// The bootstrapper type the platform head registered; MxpBootstrapperLoader creates it.
		/// </summary>
		public static Type BootstrapperType { get; private set; }

		public static IMxpApp App => Resolve<IMxpApp>();

		public static IDevice Device => Resolve<IDevice>();

		public static IDispatchOnUIThread Dispatcher => Resolve<IDispatchOnUIThread>();

		public static IMxpInsights Insights => Resolve<IMxpInsights>();

		public static ILogger Logger => Resolve<ILogger>() ?? FallbackLogger;

		public static IMvxMessenger Messenger => Resolve<IMvxMessenger>();

		public static IPlatformServices Platform => Resolve<IPlatformServices>();

		public static void RegisterBootstrapper<T>() where T : IMxpBootstrapper
		{
			BootstrapperType = typeof(T);
		}

		public static void RegisterIocProvider(IocContainer container)
		{
			IoC = container;
		}

		private static T Resolve<T>() where T : class
		{
			var container = IoC;
			return container != null && container.TryResolve(out T resolved) ? resolved : null;
		}
	}
}
