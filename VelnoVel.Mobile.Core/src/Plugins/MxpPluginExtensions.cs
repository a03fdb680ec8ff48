/*
 * Registers a named value converter in the MvvmCross converter registry, from either a visual
 * plugin or a plugin loader. Both overloads do the same thing, and a converter already registered
 * under that name is overwritten.
 */
using MvvmCross.Base;
using MvvmCross.Converters;
using VelnoVel.Mobile.Core.Resources;

namespace VelnoVel.Mobile.Core.Plugins
{
    public static class MxpPluginExtensions
    {
        public static void RegisterValueConverter(this IMxpVisualPlugin plugin, string name, IMvxValueConverter valueConverter)
        {
            Mxp.IoC.Resolve<IMvxValueConverterRegistry>().AddOrOverwrite(name, valueConverter);
        }

        public static void RegisterValueConverter(this IMxpVisualPluginLoader pluginLoader, string name, IMvxValueConverter valueConverter)
        {
            Mxp.IoC.Resolve<IMvxValueConverterRegistry>().AddOrOverwrite(name, valueConverter);
        }
    }
}
