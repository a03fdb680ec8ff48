/*
 * Render settings for the template renderers: optional security settings and whether fields are
 * flattened. Empty gives a new instance with no security settings and flattening off.
 */
namespace VelnoVel.Mobile.Plugins.Pdf
{
    public class PdfTemplateRenderOptions 
    {
        public PdfTemplateRenderOptions()
        {

        }

        public PdfTemplateRenderOptions(PdfSecurityOptions securityOptions, bool flattenFields)
        {
            SecurityOptions = securityOptions;
            FlattenFields = flattenFields;
        }

        public PdfSecurityOptions SecurityOptions { get; set; }
        public bool FlattenFields { get; set; }

        public static PdfTemplateRenderOptions Empty()
        {
            return new PdfTemplateRenderOptions();
        }

    }
}
