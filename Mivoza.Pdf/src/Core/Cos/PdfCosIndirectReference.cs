using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a Cos indirect reference.
    /// </summary>
    public class PdfCosIndirectReference : PdfCosObject
    {
        private long objectNumber;
        private int generationNumber;

        /// <summary>
        /// Initializes a new instance of the PdfCosIndirectReference object.
        /// </summary>
        public PdfCosIndirectReference()
        {
            _objectType = PdfCosObjectType.IndirectReference;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosIndirectReference object with the given object and generation numbers.
        /// </summary>
        public PdfCosIndirectReference( int objectNumber, int generationNumber ) : this()
        {
            this.objectNumber = objectNumber;
            this.generationNumber = generationNumber;
        }

        /// <summary>
        /// Gets the object number.
        /// </summary>
        public long ObjectNumber => objectNumber;

        /// <inheritdoc />
        public override string ToString()
        {
            // Produces text like "5 0 R" with invariant culture, so the digits never depend on the
            // locale.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", objectNumber, generationNumber);
        }

        /// <inheritdoc />
        internal override void Save( SaveContext saveContext, long objectNumber )
        {
            // The object's own number is written, not the objectNumber argument.
            TokenWriter.WriteIntegers(saveContext.OutputStream, this.objectNumber, generationNumber);
            TokenWriter.WriteText(saveContext.OutputStream, "R");
        }
    }
}
