using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a radial shading defined by two circles, which can be thought of as a starting circle and an ending circle.
    /// It paints the circular region between these circles using a color varying as a function of position along a line segment connecting points on the two circles.
    /// </summary>
    public class PdfRadialShading : PdfShading
    {
        #region Private fields

        PdfFunction _function;
        PdfColor _startColor;
        PdfColor _endColor;

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the PdfRadialShading class with the default parameters.
        /// </summary>
        public PdfRadialShading()
        {
            // Shading type 3 marks this dictionary as radial, as opposed to type 2 in the axial
            // class.
            CosObject[PdfNames.ShadingType] = new PdfCosNumber(3.0D);

            // A linear exponential function over the domain 0 to 1 blends evenly from the start
            // circle to the end circle.
            var function = new PdfExponentialFunction();
            function.Domain = new double[2] { 0.0D, 1.0D };
            function.Exponent = 1.0D;

            // Function must be assigned before the colours, because the colour setters throw
            // unless Function is a PdfExponentialFunction.
            Function = function;
            StartColor = new PdfRgbColor(0, 0, 0);
            EndColor = new PdfRgbColor(1, 1, 1);

            // Coords holds x0, y0, r0, x1, y1, r1 and starts at all zeros. Index 2 is the start
            // radius and index 5 is the end radius.
            CosObject[PdfNames.Coords] = new PdfCosArray(new double[6]);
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
                // The dictionary points at the function's CosObject, so later edits to the
                // function are reflected in the shading.
                CosObject[PdfNames.Function] = _function.CosDictionary;
            }
        }

        /// <summary>
        /// Sets the center of the start circle, expressed in the shading’s target coordinate system.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">StartCircleCenter cannot be null</exception>
        public PdfPoint StartCircleCenter
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartCircleCenter cannot be null.");
                }

                // This assumes Coords is still the six-element array set in the constructor;
                // indices 0 and 1 are the start centre.
                var coords = CosObject[PdfNames.Coords] as PdfCosArray;
                coords[0] = new PdfCosNumber(value.X);
                coords[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Sets the radius of the start circle, expressed in the shading’s target coordinate system.
        /// </summary>
        public double StartCircleRadius
        {
            set
            {
                // A negative radius is clamped to 0 rather than rejected, so setting -5 writes 0.
                if (value < 0)
                {
                    value = 0;
                }

                var coords = CosObject[PdfNames.Coords] as PdfCosArray;
                coords[2] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Sets the center of the end circle, expressed in the shading’s target coordinate system.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">EndCircleCenter cannot be null</exception>
        public PdfPoint EndCircleCenter
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndCircleCenter cannot be null.");
                }

                // Indices 3 and 4 are the end centre; index 5 is left for EndCircleRadius.
                var coords = CosObject[PdfNames.Coords] as PdfCosArray;
                coords[3] = new PdfCosNumber(value.X);
                coords[4] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Sets the radius of the end circle, expressed in the shading’s target coordinate system.
        /// </summary>
        public double EndCircleRadius
        {
            set
            {
                // A negative radius is clamped to 0, the same as for the start circle.
                if (value < 0)
                {
                    value = 0;
                }

                var coords = CosObject[PdfNames.Coords] as PdfCosArray;
                coords[5] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Sets the color at the start circle.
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

                // The colour space follows whichever colour was set last, and it changes even if
                // the function check below throws.
                _startColor = value;
                ColorSpace = _startColor.ColorSpace;

                var expFunc = Function as PdfExponentialFunction;
                if (expFunc == null)
                {
                    throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
                }

                // C0 is the colour the function returns at input 0, at the start circle.
                expFunc.C0 = _startColor.ColorComponents;
            }
        }

        /// <summary>
        /// Sets the color at the end circle.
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

                // C1 is the colour the function returns at input 1, at the end circle.
                expFunc.C1 = _endColor.ColorComponents;
            }
        }

        /// <summary>
        /// Sets whether the shading pattern’s behavior is to be extended beyond the starting point of the start circle.
        /// </summary>
        public bool ExtendStart
        {
            set
            {
                // A missing Extend entry is created as two false flags, and a one-element array is
                // padded, so both indices 0 and 1 can be written.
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
                    // Index 0 extends the shading beyond the start circle; index 1 is left as it
                    // was.
                    extend[0] = new PdfCosBoolean(value);
                }
            }
        }

        /// <summary>
        /// Sets whether the shading pattern’s behavior is to be extended beyond the ending point of the end circle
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
                    // Index 1 extends the shading beyond the end circle; index 0 is left as it
                    // was.
                    extend[1] = new PdfCosBoolean(value);
                }
            }
        }

        #endregion
    }
}
