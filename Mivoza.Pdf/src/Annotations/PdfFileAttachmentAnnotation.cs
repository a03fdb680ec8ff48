using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a file attachment annotation: an icon on the page for a file embedded in the document.
    /// </summary>
    public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
    {
        internal PdfFileAttachmentAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            this.annotationType = PdfAnnotationType.FileAttachment;
        }

        /// <summary>
        /// Gets the name of the icon (for example PushPin or Paperclip).
        /// </summary>
        public string Icon
        {
            get { return AnnotationDictionary.GetKeyValueAsString("/Name", "/PushPin").Substring(1); }
        }
    }
}
