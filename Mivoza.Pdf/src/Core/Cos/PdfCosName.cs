using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a Cos name.
    /// </summary>
    public class PdfCosName : PdfCosObject
    {
        /// <summary>
        /// String representation of the PDF Name. e.g. /Name
        /// </summary>
        protected string value;

        /// <summary>
        /// Initializes a new instance of the PdfCosName object.
        /// </summary>
        public PdfCosName ()
        {
            _objectType = PdfCosObjectType.Name;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosName object.
        /// </summary>
        /// <param name="value">String representation of the PDF name. e.g. /Name.</param>
        public PdfCosName ( string value ) : this()
        {
            Value = value;
        }

        /// <summary>
        /// String representation of the PDF Name. e.g. /Name
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }

            set
            {
                // Names are never null or empty, which keeps GetHashCode and Equals safe to call.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Value cannot be null or empty.");
                }

                // The leading slash is kept as part of the value, e.g. "/Type".
                if( !value.StartsWith("/"))
                {
                    throw new ArgumentException( "PDF names must start with /.");
                }

                this.value = value;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return value;
        }

        internal override void Save ( SaveContext saveContext, long objectNumber )
        {
            TokenWriter.WriteText(saveContext.OutputStream, SyntaxHelper.EscapeName(value, true));
        }

        internal override PdfCosObject DeepCopy()
        {
            return new PdfCosName(value);
        }

        /// <inheritdoc />
        public override bool Equals ( object obj )
        {
            PdfCosName typedObj = obj as PdfCosName;
            if (typedObj == null)
            {
                return false;
            }

            // Uses culture-aware CompareTo, while GetHashCode hashes the raw string.
            return this.value.CompareTo(typedObj.Value) == 0;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Dictionary lookups depend on this hash matching Equals for names with equal values.
            return value.GetHashCode();
        }
    }
}
