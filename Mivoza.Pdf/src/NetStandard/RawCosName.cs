/*
 * A name whose Save writes its stored value as is, without the escaping that PdfCosName.Save
 * applies.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class RawCosName : PdfCosName
    {
        public RawCosName (string value) : base(value)
        {
        }

        internal override void Save (SaveContext saveContext, long objectNumber)
        {
            TokenWriter.WriteText(saveContext.OutputStream, value);
        }
    }
}
