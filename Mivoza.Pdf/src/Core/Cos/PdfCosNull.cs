/*
 * Represents the PDF null object, which prints and saves as the literal "null". Instance lazily
 * creates one shared object on first access, but the public constructor still allows further
 * separate instances.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a Cos null.
    /// </summary>
    public class PdfCosNull : PdfCosObject
    {
        private static PdfCosNull instance;

        /// <summary>
        /// Initializes a new instance of the PdfNull object.
        /// </summary>
        public PdfCosNull ()
        {
            _objectType = PdfCosObjectType.Null;
        }

        internal static PdfCosNull Instance
        {
            get
            {
                // The shared object is created only on the first read and reused after that.
                if (instance == null)
                {
                    instance = new PdfCosNull();
                }

                return instance;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "null";
        }

        internal override void Save ( SaveContext saveContext, long objectNumber )
        {
            TokenWriter.WriteText(saveContext.OutputStream, "null");
        }
    }
}
