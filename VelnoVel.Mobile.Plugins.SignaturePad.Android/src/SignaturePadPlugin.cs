using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    /// <summary>
    /// Registers the signature pad and its configuration.
    /// </summary>
    public class SignaturePadPlugin : IMxpPlugin
    {
        private SignaturePadConfiguration _configuration;

        public void Configure(IMxpPluginConfiguration configuration)
        {
            // Any other configuration type is rejected, as the barcode plugin does.
            if (configuration != null)
            {
                _configuration = configuration as SignaturePadConfiguration
                    ?? throw new MxpException("You must configure the SignaturePad plugin with a SignaturePadConfiguration class");
            }
        }

        public void Load()
        {
            Mxp.IoC.RegisterSingletonInstance(_configuration ?? SignaturePadConfiguration.Default);
            Mxp.IoC.Register<ISignaturePad, SignaturePadTask>();
        }
    }
}
