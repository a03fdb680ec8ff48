/*
 * Manages plugins: LoadPlugin<T> loads by type, PluginLoaders lists the loaders, and
 * ConfigurationCallback maps a Type to its IMxpPluginConfiguration.
 */
using System;
using System.Collections.Generic;

namespace VelnoVel.Mobile.Core.Plugins
{
    public interface IMxpPluginManager
    {
        Func<Type, IMxpPluginConfiguration> ConfigurationCallback { get; set; }

        void LoadPlugin<T>();

        List<IMxpPluginLoader> PluginLoaders { get; }
    }
}
