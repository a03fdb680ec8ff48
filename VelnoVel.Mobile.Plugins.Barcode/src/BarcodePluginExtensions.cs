using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;

namespace VelnoVel.Mobile.Plugins.Barcode
{
    /// <summary>
    /// Extensions for Barcode plugin.
    /// </summary>
    public static class BarcodePluginExtensions
    {
        /// <summary>
        /// Resolves the barcode scanner object.
        /// </summary>
        /// <param name="device">Resolver instance.</param>
        /// <returns>Barcode scanner object.</returns>
        public static IBarcodeScanner BarcodeScanner(this IDevice device) => Mxp.IoC.Resolve<IBarcodeScanner>();
    }
}
