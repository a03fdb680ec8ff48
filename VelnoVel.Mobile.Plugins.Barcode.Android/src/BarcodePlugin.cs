/*
 * Plugin entry point that selects the barcode configuration and registers it, the scanner factory
 * and the scanner in the IoC container.
 */
namespace VelnoVel.Mobile.Plugins.Barcode {
    using VelnoVel.Core;
    using VelnoVel.Mobile.Core;
    using VelnoVel.Mobile.Core.Plugins;

    public class BarcodePlugin : IMxpPlugin
    {
        private BarcodePluginConfiguration _configuration;

        public void Configure(IMxpPluginConfiguration configuration)
        {
            if (configuration == null) {
                return;
            }

            // A non-null configuration of any other type is rejected with MxpException, while a
            // null one leaves any earlier value in place.
            this._configuration = configuration is BarcodePluginConfiguration barcodePluginConfig ? barcodePluginConfig : throw new MxpException("You must configure the Barcode plugin with a BarcodePluginConfiguration class");
        }

        public void Load()
        {
            if (this._configuration == null) {
                this._configuration = BarcodePluginConfiguration.Default;
            }

            // Configure has to run before Load, because this line registers whichever
            // configuration is set at this moment.
            Mxp.IoC.RegisterSingletonInstance(this._configuration);

            Mxp.IoC.RegisterSingleton<IBarcodeScannerFactory, BarcodeScannerFactory>();
            Mxp.IoC.Register<IBarcodeScanner, BarcodeScanner>();
        }
    }
}
