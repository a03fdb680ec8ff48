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
        protected Rendition currentSyncObject;

        internal RenditionAction(PdfCosDictionary rootCancel)
            : base(rootCancel)
        {
            // /R is taken only when it is a PdfCosDictionaryContainer. Otherwise currentSyncObject
            // stays null.
            var cosTarget = rootCancel[PdfNames.R] as PdfCosDictionaryContainer;
            if (cosTarget != null)
            {
                currentSyncObject = new Rendition(cosTarget);
            }
        }

        /// <summary>
        /// Write-only. Stores the annotation's AnnotationDictionary under /AN, so the value must not be null.
        /// </summary>
        internal PdfScreenAnnotation ProcessVector
        {
            set
            {
                CosAction[PdfNames.AN] = value.AnnotationDictionary;
            }
        }
    }
}
