using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a stencil image which specifies image masking based on the current paint color.
    ///</summary>
    public class PdfStencilMask : PdfImageMask
    {
        protected PdfCosStream maskObject;

        ///<summary>
        ///Initializes a new instance of Stencil mask.
        ///</summary>
        protected PdfStencilMask()
            :base()
        {
        }

        internal override PdfCosObject ToCosObject()
        {
            return maskObject;
        }
    }
}
