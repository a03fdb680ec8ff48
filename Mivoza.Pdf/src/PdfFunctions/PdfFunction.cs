using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents base class for PDF functions.
    /// </summary>
    public abstract class PdfFunction
    {
        private PdfCosDictionary _cosFunction;

#if !PORTABLE
        internal
#else
        public
#endif      
        PdfFunction(PdfCosDictionary cosFunction)
        {
            _cosFunction = cosFunction;
        }

        /// <summary>
        /// Initializes new instance of PDF function.
        /// </summary>
        public PdfFunction()
        {
            _cosFunction = new PdfCosDictionaryContainer();
        }

        /// <summary>
        /// Specifies input boundaries.
        /// </summary>
        public double[] Domain
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Domain");

                _cosFunction[PdfNames.Domain] = new PdfCosArray(value);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return _cosFunction;
            }
        }

        /// <summary>
        /// Create PDF function from COS function, must be internal.
        /// </summary>
#if !PORTABLE
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
        {
            PdfFunction function = null;
            switch (cosFunction.GetKeyValueAsInt(PdfNames.FunctionType, -1))
            {
                case 0:
                    function = new PdfSampleFunction(cosFunction);
                    break;
                case 2:
                    function = new PdfExponentialFunction(cosFunction);
                    break;
                case 3:
                    function = new PdfStitchingFunction(cosFunction);
                    break;
                case 4:
                    function = new PdfPostScriptFunction(cosFunction);
                    break;
                default:
                    break;
            }
            return function;
        }
    }
}
