/*
 * Carries an arbitrary object alongside a COS value that always writes the token null. The wrapped
 * object is only handed back through WrappedObject and never written.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    internal class NullCosObject : PdfCosObject
    {
        private object wrappedObject;

        internal NullCosObject(object value)
        {
            wrappedObject = value;
        }

        internal object WrappedObject
        {
            get
            {
                return wrappedObject;
            }
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            TokenWriter.WriteText(saveContext.OutputStream, "null");
        }
    }
}
