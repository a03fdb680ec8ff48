/*
 * Plugin manager that also exposes a Registry mapping string keys to factories producing
 * IMxpPlugin instances.
 */
using System;
using System.Collections.Generic;

namespace VelnoVel.Mobile.Core.Plugins
{
    public interface IMxpLoaderPluginManager: IMxpPluginManager
    {
        IDictionary<string, Func<IMxpPlugin>> Registry { get; }
    }
}
