/*
 * Builds the runtime in a fixed order: it creates the container, registers insights and the
 * logger, checks the device and platform services, registers the app and its settings, bridges
 * MvvmCross onto the container, logger and dispatcher, and then sets up the plugin manager.
 * Subclasses supply each piece through abstract factory and configure methods, and the base class
 * wires them into Mxp.IoC. Progress goes to the listener at 10, 20, 50 and 70. The container must
 * come first, because every later step registers or resolves through Mxp.IoC.
 */
using System;
using System.Diagnostics;
using Autofac;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core.Bootstrap;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
namespace VelnoVel.Mobile.Core
{
	public abstract class MxpBootstrapperBase : IMxpBootstrapper
	{
		protected IMxpPluginManager PluginManager
		{
			get;
			private set;
		}
		protected IBootstrapListener Listener
		{
			get;
			private set;
		}
		/// <summary>
		/// A null listener is replaced with NullBootstrapListener, so later progress calls need no
		/// null checks.
		/// </summary>
		public virtual void Initialize(IBootstrapListener listener)
		{
			this.Listener = listener;
			if (this.Listener == null)
			{
				this.Listener = new NullBootstrapListener();
			}
			this.InitializeContainer();
			this.InitializeInsights();
			this.InitializeLogger();
			this.InitializeDevice();
			this.InitializePlatform();
			this.InitializeApp();
			this.InitializeCrossCore();
			this.InitializePluginFramework();
		}
		protected abstract void ConfigureContainer();
		protected abstract void ConfigurePlatform();
		/// <summary>
		/// Serves as the plugin manager's ConfigurationCallback. It returns whatever the container
		/// holds for the plugin type, or null when nothing is registered. A registered object that
		/// is not an IMxpPluginConfiguration makes the cast throw.
		/// </summary>
		protected virtual IMxpPluginConfiguration LoadPluginConfiguration(Type plugin)
		{
			object result;
			if (Mxp.IoC.TryResolve(plugin, out result))
			{
				return (IMxpPluginConfiguration)result;
			}
			return null;
		}
		/// <summary>
		/// Does nothing by default. It runs after the manager and its callback are registered, so
		/// overrides can add plugins there.
		/// </summary>
		protected virtual void LoadPlugins(IMxpPluginManager pluginManager)
		{
		}
		protected abstract IMxpApp CreateApp();
		protected abstract IMxpInsights CreateInsights();
		protected abstract ILogger CreateLogger();
		protected abstract IMxpPluginManager CreatePluginManager();
		/// <summary>
		/// A null app is tolerated and only logged, unlike insights and logger. Otherwise the app
		/// and its settings become singletons, and the settings' log level sets
		/// LoggerBase.RunTimeLogLevel.
		/// </summary>
		private void InitializeApp()
		{
			IMxpApp mxpApp = this.CreateApp();
			if (mxpApp != null)
			{
				Mxp.IoC.RegisterSingletonInstance<IMxpApp>(mxpApp);
				Mxp.IoC.RegisterSingletonInstance<IMxpAppSettings>(mxpApp.Settings);
				LoggerBase.RunTimeLogLevel = new LogLevel?(mxpApp.Settings.LogLevel);
				Mxp.Logger.Warn("Mxp: Logger RunTimeLogLevel={0}", new object[]
				{
					mxpApp.Settings.LogLevel
				});
				return;
			}
			Mxp.Logger.Warn("Mxp: App not created. Ignore warning if bootstrapper initialized from device service");
		}
		private void InitializeContainer()
		{
			IocContainer iocContainer = new IocContainer();
			if (iocContainer == null)
			{
				throw new MxpException("Mxp.IoC could not be created");
			}
			// The container is registered as Mxp.IoC before the core module loads, and
			// ConfigureContainer runs after it, so subclass registrations are added after the core
			// module's.
			Mxp.RegisterIocProvider(iocContainer);
			iocContainer.Initialize(new IoCModuleBase[]
			{
				new IoCCoreModule()
			});
			Mxp.Logger.Debug("Mxp: Configuring Mxp.IoC for Core Platform...");
			this.ConfigureContainer();
			this.Listener.OnProgressUpdate(10);
		}
		private void InitializeCrossCore()
		{
			// MvvmCross is pointed at Mxp.IoC through an adapter, so both frameworks resolve from
			// the same registrations.
			MvvmCross.IoC.IMvxIoCProvider iocProvider = MvxIoCAdapter.Initialize(Mxp.IoC);
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.IoC.IMvxIoCProvider>(iocProvider);
			MvxLogAdapter logAdapter = new MvxLogAdapter(Mxp.Logger);
			// Sets MvvmCross's non-public static MvxLog.Instance by reflection, so MvvmCross's own
			// logging goes to the adapter. This depends on that type and property name existing in
			// the loaded MvvmCross assembly.
			typeof(MvvmCross.Logging.IMvxLog).Assembly.GetType("MvvmCross.Logging.MvxLog").GetProperty("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, logAdapter);
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.Logging.IMvxLog>(logAdapter);
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.Logging.IMvxLogProvider>(new MvxLogProviderAdapter(logAdapter));
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.Core.IMvxSettings>(new MvvmCross.Core.MvxSettings());
			MvvmCross.Base.MvxSingletonCache.Initialize();
			MvxDispatcherAdapter dispatcherAdapter = new MvxDispatcherAdapter(Mxp.Dispatcher);
			// One adapter instance serves both the synchronous and the asynchronous dispatcher
			// interfaces.
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.Base.IMvxMainThreadDispatcher>(dispatcherAdapter);
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>(dispatcherAdapter);
			MvvmCross.Mvx.IoCProvider.RegisterSingleton<MvvmCross.Plugin.Messenger.IMvxMessenger>(new MvvmCross.Plugin.Messenger.MvxMessengerHub());
		}
		private void InitializeDevice()
		{
			IDevice device;
			// The device must already be registered by the core module or ConfigureContainer;
			// without it bootstrap stops with MxpException.
			if (!Mxp.IoC.TryResolve(out device))
			{
				throw new MxpException("Mxp.Device could not be created");
			}
			string arg = "DeviceInfo=" + device.Info;
			Mxp.Logger.Info(arg);
			this.Listener.OnProgressUpdate(20);
		}
		private void InitializeInsights()
		{
			IMxpInsights mxpInsights = this.CreateInsights();
			if (mxpInsights == null)
			{
				throw new MxpException("Mxp.Insights could not be created");
			}
			Mxp.IoC.RegisterSingletonInstance(mxpInsights);
		}
		private void InitializeLogger()
		{
			ILogger logger = this.CreateLogger();
			if (logger == null)
			{
				throw new MxpException("Mxp.Logger could not be created");
			}
			Mxp.IoC.RegisterSingletonInstance(logger);
		}
		private void InitializePlatform()
		{
			// ConfigurePlatform runs only after platform services resolve to a non-null instance.
			if (Mxp.IoC.Resolve<IPlatformServices>() == null)
			{
				throw new MxpException("Mxp.PlatformServices could not be initialized");
			}
			this.ConfigurePlatform();
			this.Listener.OnProgressUpdate(50);
		}
		private void InitializePluginFramework()
		{
			this.PluginManager = this.CreatePluginManager();
			// The callback is set before the manager is registered and LoadPlugins runs, so
			// plugins can fetch their configuration.
			this.PluginManager.ConfigurationCallback = new Func<Type, IMxpPluginConfiguration>(this.LoadPluginConfiguration);
			Mxp.IoC.RegisterSingletonInstance(this.PluginManager);
			this.LoadPlugins(this.PluginManager);
			this.Listener.OnProgressUpdate(70);
		}
	}
}
