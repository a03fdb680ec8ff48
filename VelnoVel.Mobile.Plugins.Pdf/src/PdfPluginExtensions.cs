/*
 * Fetch the PDF services from the Mxp.IoC container on every call; the platform argument itself is
 * never read.
 */
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public static class PdfPluginExtensions
    {
        public static IPdfSecurity PdfSecurity(this IPlatformServices platform) => Mxp.IoC.Resolve<IPdfSecurity>();
        public static IPdfTemplateRenderer PdfTemplateRenderer(this IPlatformServices platform) => Mxp.IoC.Resolve<IPdfTemplateRenderer>();
    }
}
