/*
 * Extension methods on the plugin interfaces that hand view-layer registrations to the shared
 * MvvmCross registries. Each call resolves its registry from Mxp.IoC at the moment it runs, so
 * those registries must already be in the container. The plugin receiver only decides where the
 * method can be called, and every registration lands in the same app-wide registry.
 */
using System;
using System.Reflection;
using Android.Views;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.IoC;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core.Plugins
{
    public static class MxpPluginExtensions
    {
        public static void RegisterBindingNames(this IMxpVisualPlugin plugin, Type type, string name)
        {
            // AddOrOverwrite means a later registration for the same type replaces the earlier
            // name rather than failing.
            Mxp.IoC.Resolve<IMvxBindingNameRegistry>().AddOrOverwrite(type, name);
        }

        public static void RegisterCustomBinding<TView, TTargetBinding>(this IMxpVisualPlugin plugin, string customName)
            where TView : View
            where TTargetBinding : IMvxTargetBinding
        {
            // The factory calls the TTargetBinding constructor that takes the view as its only
            // argument. A binding type without such a constructor still registers here but throws
            // later, when Activator.CreateInstance runs as the binding is built.
            Mxp.IoC.Resolve<IMvxTargetBindingFactoryRegistry>().RegisterCustomBindingFactory<TView>(customName,
                view => (IMvxTargetBinding)Activator.CreateInstance(typeof(TTargetBinding), view));
        }

        public static void RegisterValueConverters(this IMxpVisualPluginLoader plugin, Assembly asm)
        {
            // Fill scans the assembly and registers the value converter types it finds, so
            // converters become usable by name in binding expressions.
            Mxp.IoC.Resolve<IMvxValueConverterRegistry>().Fill(asm);
        }

        public static void RegisterValueConverters(this IMxpVisualPlugin pluginLoader, Assembly asm)
        {
            Mxp.IoC.Resolve<IMvxValueConverterRegistry>().Fill(asm);
        }

        public static void RegisterViewTypes(this IMxpVisualPlugin plugin, Assembly asm)
        {
            // Adding the assembly lets the View type cache resolve that assembly's custom view
            // classes when layouts are inflated.
            Mxp.IoC.Resolve<IMvxTypeCache<View>>().AddAssembly(asm);
        }
    }
}
