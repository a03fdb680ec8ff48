using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents base class for all image masks.
    ///</summary>
    public abstract class PdfImageMask
    {
        ///<summary>
        ///initialize a new instance of Image mask.
        ///</summary>
        public PdfImageMask()
        {
        }

        internal virtual PdfCosObject ToCosObject()
        {
            return null;
        }
    }
}
