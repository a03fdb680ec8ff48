using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents the base class for all PDF destination classes.
	/// </summary>
    public abstract class PdfDestination
    {
        private PdfCosArray destination;
        protected PdfDestinationType type;

		/// <summary>
		/// Initializes a new instance of the PdfDestination class.
		/// </summary>
        public PdfDestination()
        {
            destination = new PdfCosArray();
            destination.Add(PdfCosNull.Instance);
            destination.Add(PdfNames.XYZ);
            destination.Add(new PdfCosNumber(0));
            destination.Add(new PdfCosNumber(792));
            destination.Add(new PdfCosNumber(1));
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return destination;
            }
            set
            {
                destination = value;
            }
        }

		/// <summary>
		/// Gets type of destination.
		/// </summary>
        public PdfDestinationType Type
        {
            get
            {
                return type;
            }
        }
    }
}
