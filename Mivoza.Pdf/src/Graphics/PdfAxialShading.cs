using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines an axial shading that defined by axial coordinates by applying a color gradient function over an axis in the target coordinate space.
    /// </summary>
    public class PdfAxialShading : PdfShading
    {
        #region Private fields

        PdfFunction _function;
        PdfColor _startColor;
        PdfColor _endColor;

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the PdfAxialShading class with the default values.
        /// </summary>
        public PdfAxialShading()
        {
            // Shading type 2 marks this dictionary as axial; the radial subclass writes 3 under
            // the same key.
            CosObject[PdfNames.ShadingType] = new PdfCosNumber(2.0D);

            // A linear exponential function over the domain 0 to 1 gives an even blend; the colour
            // setters below need an exponential function to be in place first.
            var function = new PdfExponentialFunction();
            function.Domain = new double[2] { 0.0D, 1.0D };
            function.Exponent = 1.0D;

            // Function must be assigned before StartColor and EndColor, because those setters cast
            // Function and throw if it is not a PdfExponentialFunction.
            Function = function;
            // Default gradient runs from black at the start to white at the end; each colour
            // setter also replaces the shading's colour space with that colour's space.
            StartColor = new PdfRgbColor(0, 0, 0);
            EndColor = new PdfRgbColor(1, 1, 1);

            // Coords holds x0, y0, x1, y1 and starts at all zeros, so StartPoint fills indices 0
            // and 1 and EndPoint fills 2 and 3.
            CosObject[PdfNames.Coords] = new PdfCosArray(new double[4]);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a function object with one input that is the position of a point on the axis and
        /// returns the color to be applied at that point.
        /// If the function returns n color components, they must be in the color space specified by the ColorSpace in the shading dictionary.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Function</exception>
        public PdfFunction Function
        {
            get
            {
                return _function;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Function", "Function cannot be null.");
                }

                _function = value;
                // The shading dictionary refers to the function's own CosObject, so later changes
                // to the function object show up in the shading's output.
                CosObject[PdfNames.Function] = _function.CosDictionary;
            }
        }

        /// <summary>
        /// Sets the coordinates of the starting point of the axis, expressed in the shading’s target coordinate system.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">StartPoint cannot be null.</exception>
        public PdfPoint StartPoint
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint cannot be null.");
                }

                // The cast relies on the constructor having stored a PdfCosArray under Coords; if
                // something else replaced that entry, coords is null and the indexer throws.
                var coords = CosObject[PdfNames.Coords] as PdfCosArray;
                coords[0] = new PdfCosNumber(value.X);
                coords[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Sets the coordinates of the ending point of the axis, expressed in the shading’s target coordinate system.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">EndPoint cannot be null.</exception>
        public PdfPoint EndPoint
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint cannot be null.");
                }

                var coords = CosObject[PdfNames.Coords] as PdfCosArray;
                coords[2] = new PdfCosNumber(value.X);
                coords[3] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Sets the color at the start point.
        /// This property can be set only when the shading function is a PdfExponentialFunction object.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">StartColor</exception>
        /// <exception cref="System.ArgumentException">StartColor can be set only when the shading function is a PdfExponentialFunction object.</exception>
        public PdfColor StartColor
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
                }

                // The colour is stored and the colour space is set before the function type is
                // checked, so a failing set still leaves the new colour space in place.
                _startColor = value;
                ColorSpace = _startColor.ColorSpace;

                var expFunc = Function as PdfExponentialFunction;
                if (expFunc == null)
                {
                    throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
                }

                // C0 holds the function's output at input 0, which is the colour at the start
                // point.
                expFunc.C0 = _startColor.ColorComponents;
            }
        }

        /// <summary>
        /// Sets the color at the end point.
        /// This property can be set only when the shading function is a PdfExponentialFunction object.
        /// </summary> 
        /// <exception cref="System.ArgumentNullException">EndColor</exception>
        /// <exception cref="System.ArgumentException">EndColor can be set only when the shading function is a PdfExponentialFunction object.</exception>
        public PdfColor EndColor
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
                }

                _endColor = value;
                ColorSpace = _endColor.ColorSpace;

                var expFunc = Function as PdfExponentialFunction;
                if (expFunc == null)
                {
                    throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
                }

                // C1 holds the function's output at input 1, which is the colour at the end point.
                expFunc.C1 = _endColor.ColorComponents;
            }
        }

        /// <summary>
        /// Sets whether the shading pattern’s behavior is to be extended beyond the starting point of the axis.
        /// </summary>
        public bool ExtendStart
        {
            set
            {
                // Extend is created only when first needed, as two false flags for start and end.
                // A one-element array is padded to two so that index 1 exists.
                var extend = CosObject[PdfNames.Extend] as PdfCosArray;
                if (extend == null)
                {
                    extend = new PdfCosArray();
                    extend.Add(new PdfCosBoolean(false));
                    extend.Add(new PdfCosBoolean(false));
                    CosObject[PdfNames.Extend] = extend;
                }
                else if (extend.Length == 1)
                {
                    extend.Add(new PdfCosBoolean(false));
                }

                if (extend != null)
                {
                    // Index 0 controls extension past the start; the ExtendEnd flag at index 1 is
                    // kept.
                    extend[0] = new PdfCosBoolean(value);
                }
            }
        }

        /// <summary>
        /// Sets whether the shading pattern’s behavior is to be extended beyond the ending point of the axis
        /// </summary>
        public bool ExtendEnd
        {
            set
            {
                var extend = CosObject[PdfNames.Extend] as PdfCosArray;
                if (extend == null)
                {
                    extend = new PdfCosArray();
                    extend.Add(new PdfCosBoolean(false));
                    extend.Add(new PdfCosBoolean(false));
                    CosObject[PdfNames.Extend] = extend;
                }
                else if (extend.Length == 1)
                {
                    extend.Add(new PdfCosBoolean(false));
                }

                if (extend != null)
                {
                    // Index 1 controls extension past the end; the ExtendStart flag at index 0 is
                    // kept.
                    extend[1] = new PdfCosBoolean(value);
                }
            }
        }

        #endregion

    }
}
