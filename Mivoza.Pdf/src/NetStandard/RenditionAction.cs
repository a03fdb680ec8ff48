using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    internal class RenditionAction : PdfAction
    {
        protected Rendition rendition;

        internal RenditionAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // /R is taken only when it is a PdfCosDictionaryContainer. Otherwise rendition
            // stays null.
            var cosTarget = cosAction[PdfNames.R] as PdfCosDictionaryContainer;
            if (cosTarget != null)
            {
                rendition = new Rendition(cosTarget);
            }
        }

        /// <summary>
        /// Write-only. Stores the annotation's AnnotationDictionary under /AN, so the value must not be null.
        /// </summary>
        internal PdfScreenAnnotation ScreenAnnotation
        {
            set
            {
                CosAction[PdfNames.AN] = value.AnnotationDictionary;
            }
        }
    }
}
