using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents exponential interpolation function.
    /// </summary>
    public class PdfExponentialFunction : PdfFunction
    {

#if !PORTABLE
        internal
#else
        public
#endif
         PdfExponentialFunction(PdfCosDictionary cosFunction)
            : base(cosFunction)
        {
        }

        /// <summary>
        /// Initializes new instance of exponential interpolation function.
        /// </summary>
        public PdfExponentialFunction()
        {
            CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
        }

        /// <summary>
        /// Specifies 0-value output boundaries.
        /// </summary>
        public double[] C0
        {
            set
            {
                if (value == null)
                {
                    CosDictionary[PdfNames.C0] = null;
                    return;
                }

                CosDictionary[PdfNames.C0] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Specifies 1-value output boundaries.
        /// </summary>
        public double[] C1
        {
            set
            {
                if (value == null)
                {
                    CosDictionary[PdfNames.C1] = null;
                    return;
                }

                CosDictionary[PdfNames.C1] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Specifies the interpolation exponent.
        /// </summary>
        public double Exponent
        {
            set
            {
                CosDictionary[PdfNames.N] = new PdfCosNumber(value);
            }
        }
    }
}
