/*
 * Bootstraps the Android side of the app by supplying the Android-specific hooks of
 * MxpAppBootstrapperBase: container modules, crash handlers, MvvmCross binding setup, logger,
 * plugin manager and view presenter. The constructor keeps the Android Context. ConfigureUI
 * registers the bootstrapper itself, which exposes that Context through IMvxAndroidGlobals along
 * with the concrete subclass's assembly and namespace. ConfigureUI also queues binding and
 * view-type setup as callbacks that fire when MvvmCross registers the matching registries, then
 * runs visual plugin setup. The three exception handlers log, pass the exception to the app when
 * one exists, and break into an attached debugger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers;
using MvvmCross.Platforms.Android.Binding.Views;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Controls.Bindings;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core
{
    public abstract class MxpAppBootstrapper : MxpAppBootstrapperBase, IMvxAndroidGlobals
    {
        protected MxpAppBootstrapper(Context context)
        {
            Check.ArgumentNotNull(context);
            ApplicationContext = context;
        }

        public Context ApplicationContext { get; set; }

        /// <summary>
        /// Using GetType() makes these resolve to the concrete subclass, so a subclass declared in
        /// another assembly reports that assembly and namespace rather than this library's.
        /// </summary>
        public Assembly ExecutableAssembly => GetType().Assembly;
        public string ExecutableNamespace => GetType().Namespace;

        protected override void ConfigureContainer()
        {
            // The base configuration runs first, then the two Android modules in this order.
            base.ConfigureContainer();

            Mxp.Logger.Debug("Mxp: Configuring Mxp.IoC for Core.UI.Android Platform...");
            Mxp.IoC.LoadModule<IoCPlatformModule>();
            Mxp.IoC.LoadModule<IoCAppPlatformModule>();
        }

        protected override void ConfigurePlatform()
        {
            // Three separate sources are hooked: the Android runtime's throwable raiser, the
            // AppDomain, and tasks whose exceptions were never observed.
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnhandledException;
        }

        protected override void ConfigureUI()
        {
            base.ConfigureUI();

            // Registering this object lets MvvmCross Android code obtain ApplicationContext,
            // ExecutableAssembly and ExecutableNamespace from the container.
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidGlobals>(this);

            var builder = new MxpAndroidBindingBuilder();
            // CallbackWhenRegistered runs each handler when the named service gets registered, or
            // at once if it already is, so these are in place before builder.DoRegistration and
            // take effect whenever the registries become available.
            Mvx.IoCProvider.CallbackWhenRegistered<IMvxTypeCache<Android.Views.View>>(RegisterViewTypes);

            Mvx.IoCProvider.CallbackWhenRegistered<IMvxTargetBindingFactoryRegistry>(RegisterCustomBindings);
            Mvx.IoCProvider.CallbackWhenRegistered<IMvxBindingNameRegistry>(RegisterBindingNames);

            Mvx.IoCProvider.CallbackWhenRegistered<IMvxNamespaceListViewTypeResolver>(RegisterListViewTypeResolver);

            builder.DoRegistration();

            // Only plugin loaders that implement IMxpVisualPluginLoader take part; OfType skips
            // the rest.
            foreach (var plugin in PluginManager.PluginLoaders.OfType<IMxpVisualPluginLoader>()) {
                plugin.ConfigureVisuals();
            }
        }

        protected override ILogger CreateLogger()
        {
            // ApplicationTag names both the platform log provider and the returned logger.
            LogProvider.SetCurrentLogProvider(PlatformLogProvider.GetInstance(ApplicationTag));
            return LogProvider.GetLogger(ApplicationTag);
        }

        protected override IMxpPluginManager CreatePluginManager()
        {
            var pluginManager = new MxpFilePluginManager(new List<string> { ".Android", ".Droid" });
            return pluginManager;
        }

        protected override IMxpViewPresenter CreateViewPresenter()
        {
            // When a Forms bootstrapper is set, it supplies the presenter and nothing is
            // registered here.
            if (FormsBootstrapper != null) {
                return FormsBootstrapper.CreateViewPresenter();
            }

            IMxpFragmentViewPresenter presenter = new MxpFragmentViewPresenter();
            // The same presenter object is registered under both interfaces, so either one
            // resolves to this single instance.
            Mxp.IoC.RegisterSingletonInstance<IMxpViewPresenter>(presenter);
            Mxp.IoC.RegisterSingletonInstance<IMxpFragmentViewPresenter>(presenter);

            return presenter;
        }

        protected virtual void RegisterBindingNames(IMvxBindingNameRegistry registry)
        {
        }

        /// <summary>
        /// An override that skips the base call leaves these eleven custom target bindings
        /// unregistered.
        /// </summary>
        protected virtual void RegisterCustomBindings(IMvxTargetBindingFactoryRegistry registry)
        {
            EditTextImeActionBinding.Register(registry);
            MxpTextViewTypefaceTargetBinding.Register(registry);
            MxpTextViewTextColorBinding.Register(registry);
            MxpViewBackgroundColorBinding.Register(registry);
            MxpAppCompatSpinnerSelectedItemBinding.Register(registry);
            MxpTextEditLayoutBinding.Register(registry);
            MxpTextEditLayoutImeActionBinding.Register(registry);
            TextInputLayoutErrorBinding.Register(registry);
            MxpNumericSummary.Register(registry);
            MxpAppCompatImageViewDrawableNameTargetBinding.Register(registry);
            MxpAppCompatImageViewDrawableTargetBinding.Register(registry);
        }

        protected virtual void RegisterListViewTypeResolver(IMvxNamespaceListViewTypeResolver viewTypeResolver)
        {
            // These namespaces let short view names in list layouts resolve to types under
            // Android.Views, Android.Widget, Android.Webkit and MvvmCross.Binding.Droid.Views.
            var namespaces = new List<string> {
                "Android.Views",
                "Android.Widget",
                "Android.Webkit",
                "MvvmCross.Binding.Droid.Views"
            };

            foreach (var @namespace in namespaces) {
                viewTypeResolver.Add(@namespace);
            }
        }

        protected override void RegisterValueConverters(IMvxValueConverterRegistry registry)
        {
            base.RegisterValueConverters(registry);

            // Converters are collected from four assemblies: the shared base library, this Android
            // library, the running app's and the concrete bootstrapper's. Entries can be the same
            // assembly when these types share one.
            var assemblies = new List<Assembly>
            {
                typeof(MxpAppBootstrapperBase).Assembly,
                typeof(MxpAppBootstrapper).Assembly,
                Mxp.App.GetType().Assembly,
                GetType().Assembly
            };

            registry.Fill(assemblies);
        }

        protected virtual void RegisterViewTypes(IMvxTypeCache<Android.Views.View> cache)
        {
            var assemblies = new List<Assembly>
            {
                typeof(Android.Views.View).Assembly,
                typeof(AndroidX.ViewPager.Widget.ViewPager).Assembly,
                typeof(AndroidX.AppCompat.Widget.Toolbar).Assembly,
                typeof(Google.Android.Material.Navigation.NavigationView).Assembly,
                typeof(MvxDatePicker).Assembly, // need the Droid Binding Views namespace for picker types
                typeof(MxpViewPager).Assembly,
                GetType().Assembly
            };

            // Each assembly is added to the cache so that view types declared in it can be found
            // by name when layouts are inflated.
            foreach (var assembly in assemblies) {
                cache.AddAssembly(assembly);
            }
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            Mxp.Logger.Error(e.Exception, "AndroidEnvironment_UnhandledException");
            // Handled takes the app's result only when an app exists; otherwise it keeps the value
            // the runtime gave it.
            if (Mxp.App != null) {
                e.Handled = Mxp.App.HandleException(e.Exception);
            }
            if (Debugger.IsAttached) {
                Debugger.Break();
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logging happens here: ExceptionObject is not passed to the app, and a null
            // object is printed as (null).
            Mxp.Logger.Error("Mxp: CurrentDomain_UnhandledException: IsTerminating={0}. Exception Object={1}", e.IsTerminating, e.ExceptionObject ?? "(null)");
            if (Debugger.IsAttached) {
                Debugger.Break();
            }
        }

        private void TaskScheduler_UnhandledException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Mxp.Logger.Error(e.Exception, "TaskScheduler_UnhandledException: Observed={0}", e.Observed);
            // The result of HandleException is not used here, unlike the Android handler, which
            // copies it into e.Handled.
            if (Mxp.App != null) {
                Mxp.App.HandleException(e.Exception);
            }
            if (Debugger.IsAttached) {
                Debugger.Break();
            }
        }
    }
}
