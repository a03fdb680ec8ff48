using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelnoVel.Mobile.Core.Plugins
{
    /// <summary>
    /// Loads plugins by their loader type. A loader's platform half lives in the assembly named after the loader's
    /// assembly plus one of the platform suffixes (".Android", ".Droid"), found by name or as a file beside the loader's
    /// assembly; the plugin in it is the loader's type name without "Loader" ("BarcodePluginLoader" - "BarcodePlugin"),
    /// or else the one IMxpPlugin in the loader's namespace.
    /// </summary>
    public class MxpFilePluginManager : IMxpPluginManager, IMxpPluginPlatformLoader
    {
        private readonly List<string> _platformSuffixes;

        public MxpFilePluginManager(List<string> platformSuffixes)
        {
            _platformSuffixes = platformSuffixes ?? new List<string>();
            PluginLoaders = new List<IMxpPluginLoader>();
        }

        public Func<Type, IMxpPluginConfiguration> ConfigurationCallback { get; set; }

        public List<IMxpPluginLoader> PluginLoaders { get; }

        /// <summary>
        /// Creates the loader, configures it with the configuration for its type and loads it; a loader type that is
        /// already loaded is skipped.
        /// </summary>
        public void LoadPlugin<T>()
        {
            if (PluginLoaders.Any(loader => loader.GetType() == typeof(T)))
            {
                return;
            }

            if (!(Activator.CreateInstance(typeof(T)) is IMxpPluginLoader pluginLoader))
            {
                throw new MxpException("{0} is not an IMxpPluginLoader", typeof(T).FullName);
            }

            Mxp.Logger.Debug("Mxp: Loading plugin " + typeof(T).Name);
            pluginLoader.Configure(ConfigurationFor(typeof(T)));
            pluginLoader.Load(this);
            PluginLoaders.Add(pluginLoader);
        }

        /// <summary>
        /// Creates, configures and loads the platform plugin of loader T. The configuration is the one for the
        /// plugin's type, else the one for the loader's type. Returns null when no platform assembly is found.
        /// </summary>
        public IMxpPlugin LoadPluginImpl<T>() where T : IMxpPluginLoader
        {
            var loaderType = typeof(T);
            var assembly = FindPlatformAssembly(loaderType.Assembly);
            if (assembly == null)
            {
                Mxp.Logger.Warn("Mxp: No platform assembly found for plugin loader {0}", loaderType.FullName);
                return null;
            }

            var pluginType = FindPluginType(assembly, loaderType)
                ?? throw new MxpException("Cannot find the platform plugin for {0} in {1}", loaderType.FullName, assembly.GetName().Name);

            var plugin = (IMxpPlugin)Activator.CreateInstance(pluginType);
            plugin.Configure(ConfigurationFor(pluginType) ?? ConfigurationFor(loaderType));
            plugin.Load();
            return plugin;
        }

        private IMxpPluginConfiguration ConfigurationFor(Type type) => ConfigurationCallback?.Invoke(type);

        private Assembly FindPlatformAssembly(Assembly loaderAssembly)
        {
            var loaderAssemblyName = loaderAssembly.GetName().Name;
            var folder = Path.GetDirectoryName(loaderAssembly.Location);
            foreach (var name in _platformSuffixes.Select(suffix => loaderAssemblyName + suffix))
            {
                var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                if (loaded != null)
                {
                    return loaded;
                }

                try
                {
                    return Assembly.Load(new AssemblyName(name));
                }
                catch (FileNotFoundException)
                {
                }

                var file = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, name + ".dll");
                if (file != null && File.Exists(file))
                {
                    return Assembly.LoadFrom(file);
                }
            }
            return null;
        }

        private static Type FindPluginType(Assembly assembly, Type loaderType)
        {
            var name = loaderType.FullName;
            if (name.EndsWith("Loader", StringComparison.Ordinal))
            {
                var byName = assembly.GetType(name.Substring(0, name.Length - "Loader".Length));
                if (byName != null && typeof(IMxpPlugin).IsAssignableFrom(byName))
                {
                    return byName;
                }
            }

            var candidates = assembly.GetTypes()
                .Where(t => t.Namespace == loaderType.Namespace && !t.IsAbstract && typeof(IMxpPlugin).IsAssignableFrom(t))
                .ToList();
            return candidates.Count == 1 ? candidates[0] : null;
        }
    }
}
