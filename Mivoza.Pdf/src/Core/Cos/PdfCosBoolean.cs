using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a PDF Boolean object.
    /// </summary>
    public class PdfCosBoolean : PdfCosObject
    {
        #region constructors        

        /// <summary>
        /// Creates a new instance of the PdfCosBoolean class.
        /// </summary>
        public PdfCosBoolean()
        {
            base._objectType = PdfCosObjectType.Bool;
        }

        /// <summary>
        /// Creates a new instance of the PdfCosBoolean class.
        /// </summary>
        /// <param name="value">Boolean value.</param>
        public PdfCosBoolean(bool value) 
            : this()
        {
            boolValue = value;
        }

        #endregion

        #region fields

        private bool boolValue;

        #endregion

        #region properties

        /// <summary>
        /// boolValue is set only in constructors, so the shared instances can never change value.
        /// </summary>
        private static PdfCosBoolean trueValue = new PdfCosBoolean(true);
        /// <summary>
        /// Gets false.
        /// </summary>
        public static PdfCosBoolean False
        {
            get
            {
                if (falseValue == null)
                {
                    falseValue = new PdfCosBoolean(false);
                }
                return falseValue;
            }
        }
        /// <summary>
        /// Static initializers run in text order, so falseValue is set before any class member is
        /// used. The null check in False only matters if this field is cleared.
        /// </summary>
        private static PdfCosBoolean falseValue = new PdfCosBoolean(false);
        /// <summary>
        /// Gets Boolean value.
        /// </summary>
        public bool Value
        {
            get
            {
                return boolValue;
            }
        }

        #endregion

        #region methods        

        public override string ToString()
        {
            // PDF keywords are lower case; bool.ToString() would give "True".
            if (!boolValue)
                return "false";
            else
                return "true";
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            TokenWriter.WriteText(saveContext.OutputStream, (boolValue) ? "true" : "false");
        }

        internal override PdfCosObject DeepCopy()
        {
            // Returns a new object, never one of the shared instances.
            return new PdfCosBoolean(boolValue);
        }
        #endregion
    }
}
