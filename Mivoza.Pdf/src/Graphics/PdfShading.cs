using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a shading used by a shading pattern or the PdfShading operator.
    /// </summary>
    public class PdfShading
    {
        #region Private fields

        PdfCosDictionaryContainer _dictionary;
        PdfColorSpace _colorSpace;

        #endregion

        #region Internal constructors

        /// <summary>
        /// The constructor is internal, so shadings are made through subclasses such as the axial
        /// and radial types. RGB is the default colour space until a colour or ColorSpace is set.
        /// </summary>
        internal PdfShading()
        {
            _dictionary = new PdfCosDictionaryContainer();

            ColorSpace = new PdfRgbColorSpace();
        }

        #endregion

        #region Internal properties

        internal PdfCosDictionaryContainer CosObject
        {
            get
            {
                return _dictionary;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Sets the color space in which color values are expressed.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ColorSpace cannot be null.</exception>
        public PdfColorSpace ColorSpace
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorSpace", "ColorSpace cannot be null.");
                }

                _colorSpace = value;
                // The dictionary holds the colour space's CosObject, and each set replaces the
                // previous entry.
                _dictionary["/ColorSpace"] = _colorSpace.CosColorSpace;
            }
        }

        #endregion
    }
}
