using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;

namespace MobileCore.Tests.Plugins
{
    /// <summary>
    /// Platform half of SamplePluginLoader: on Load it registers itself and the configuration it was given.
    /// </summary>
    public class SamplePlugin : IMxpPlugin
    {
        private IMxpPluginConfiguration _configuration;

        public void Configure(IMxpPluginConfiguration configuration) => _configuration = configuration;

        public void Load()
        {
            Mxp.IoC.RegisterSingletonInstance<IMxpPlugin>(this);
            if (_configuration != null)
                Mxp.IoC.RegisterSingletonInstance(_configuration);
        }
    }
}
