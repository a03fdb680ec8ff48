/*
 * Resolves the signature pad from the IoC container, reachable from any device object.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    public static class SignaturePadPluginExtensions
    {
        public static ISignaturePad SignaturePad(this IDevice device) => Mxp.IoC.Resolve<ISignaturePad>();
    }
}
