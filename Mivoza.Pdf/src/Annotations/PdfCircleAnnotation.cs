/*
 * Reads a circle annotation's colors and border width from its dictionary and builds its normal
 * appearance as a deflated form XObject that draws an ellipse inside the annotation rectangle. The
 * colors come from the /IC and /C arrays, and the width comes from the /BS dictionary.
 * CreateAppearance reads Rectangle, Rotation and Opacity, and setting Rectangle rebuilds the
 * appearance straight away. The new stream is stored under /AP /N and also kept in the inherited
 * appearance field.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Circle markup annotation.
    /// </summary>
    public class PdfCircleAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCircleAnnotation"/> class.
        /// </summary>
        /// <param name="annotationDictionary">Object dictionary.</param>
        internal PdfCircleAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary)
        {
            // Fixes the subtype after the base constructor has run, so the type matches whatever
            // dictionary was passed in.
            annotationType = PdfAnnotationType.Circle;
        }

        /// <summary>
        /// Gets the circle interior color.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                // A missing /IC entry, or one that is not an array, leaves color null, which
                // CreateAppearance treats as "do not fill".
                PdfCosArray colorArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;

                if (colorArray != null)
                {
                    double[] components = colorArray.ToDoubleArray();

                    // The component count picks the color space: one value is gray, three are RGB
                    // and four are CMYK. Any other count, including an empty array, returns null.
                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            // RGB components are scaled to bytes with rounding, so 0.5 becomes 255
                            // * 0.5 + 0.5 = 128 and 1.0 becomes 255.
                            color = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return color;
            }
        }

        /// <summary>
        /// Gets the circle border color.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;
                // Uses the same count-to-color-space mapping as InteriorColor, but reads /C. A
                // null result means CreateAppearance does not stroke.
                PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;

                if (colorArray != null)
                {
                    double[] components = colorArray.ToDoubleArray();

                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            color = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return color;
            }
        }

        /// <summary>
        /// Gets the circle border width.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // Defaults to 1 when there is no /BS dictionary. The "/W" lookup below also falls
                // back to 1 when /BS has no width.
                double returnValue = 1;
                PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                if (borderStyle != null)
                {
                    returnValue = borderStyle.GetKeyValueAsDouble("/W", 1);
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets or sets the annotation's bounding box.
        /// </summary>
        internal override PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }

            set
            {
                // The base value must be stored first, because CreateAppearance reads Rectangle
                // to size the new appearance.
                base.Rectangle = value;
                CreateAppearance();
            }
        }

        /// <summary>
        /// Generates annotation appearance.
        /// </summary>
        internal override void CreateAppearance()
        {
            // Builds the stream dictionary, resources, bounding box, matrix and content in
            // sequence. It then compresses the content and replaces any existing /AP entry.
            PdfCosStream apStream = new PdfCosStream();
            apStream[PdfNames.Type] = PdfNames.XObject;
            apStream[PdfNames.Subtype] = PdfNames.Form;
            apStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            string graphicsStateStart = "";

            // Only an opacity in the range [0, 1) adds an ExtGState that sets both stroke and fill
            // alpha. A value of 1 or more, or a negative one, writes no gs operator.
            if (Opacity < 1)
            {
                if (Opacity >= 0)
                {
                    PdfCosDictionary opacityState = new PdfCosDictionaryContainer();
                    opacityState[PdfNames.Type] = PdfNames.ExtGState;
                    opacityState[PdfNames.CA] = new PdfCosNumber(Opacity);
                    opacityState[PdfNames.ca] = new PdfCosNumber(Opacity);

                    PdfCosDictionary extState = new PdfCosDictionary();
                    extState["/Opacity"] = opacityState;
                    resources[PdfNames.ExtGState] = extState;

                    graphicsStateStart = "/Opacity gs\r\n";
                }
            }

            apStream[PdfNames.Resources] = resources;

            PdfStandardRectangle rectangle = Rectangle;
            double width = rectangle.Width;
            double height = rectangle.Height;
            int rotationValue = Rotation;

            // At quarter-turn rotations the width and height are swapped, so the box is laid out
            // in the unrotated frame. The matrix below is derived from this box and the rotation
            // value.
            if (rotationValue == 90 || rotationValue == -90 || rotationValue == 270 || rotationValue == -270)
            {
                width = rectangle.Height;
                height = rectangle.Width;
            }

            double[] bBox = new double[] { 0, 0, width, height };
            apStream[PdfNames.BBox] = new PdfCosArray(bBox);

            double[] matrix = GraphicsHelper.GetUnrotationMatrix(bBox, rotationValue);
            apStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            apStream.InternalStream = new PdfBlockStream();

            TokenWriter.WriteText(apStream.InternalStream, graphicsStateStart);

            double borderWidth = BorderWidth;
            // Indexes into this array select the final paint operator. Index 0 paints nothing, 1
            // fills ("f"), 2 strokes ("S") and 3 fills and strokes ("B").
            string[] lines = { "", "f", "S", "B" };

            int paintOperator = 0;
            // A border color with a positive width adds 2, and an interior color adds 1 below. For
            // example, having both gives index 3, which selects "B". The Encode count tells
            // WriteColor how many buffer values to emit, and the flag is true for the border color
            // and false for the interior.
            if (BorderColor != null && borderWidth > 0)
            {
                int borderSetLength = this.BorderColor.Encode(doubleBuffer, 0);
                TokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, borderSetLength, true);

                paintOperator = 2;
            }

            if (InteriorColor != null)
            {
                int interiorSetLength = this.InteriorColor.Encode(doubleBuffer, 0);
                TokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, interiorSetLength, false);

                ++paintOperator;
            }

            // The line width is written whenever it is positive, even when no border color will
            // stroke the path.
            if (borderWidth > 0)
            {
                TokenWriter.WriteNumbers(apStream.InternalStream, borderWidth);
                TokenWriter.WriteText(apStream.InternalStream, "w\n");
            }

            // Each of the four "c" curves below covers one quarter of the ellipse. Its control
            // points sit kappa times the radius along the tangent from each end point.
            double kappa = 0.552299976348877;

            double centerX = width / 2;
            double centerY = height / 2;

            // Half the border width is inset so the stroke stays inside the box, plus one more
            // unit of margin. For example, a width of 100 with a border of 2 gives centerX 50 and
            // radiusX 48, so the stroke reaches from 1 to 99.
            double radiusX = (width - borderWidth) / 2 - 1;
            double radiusY = (height - borderWidth) / 2 - 1;

            // The path starts at the rightmost point, and the curves then run counter-clockwise
            // through the top, left and bottom back to this point.
            TokenWriter.WriteNumbers(apStream.InternalStream, (centerX + radiusX), centerY);
            TokenWriter.WriteText(apStream.InternalStream, "m\n");

            TokenWriter.WriteNumbers(apStream.InternalStream, (centerX + radiusX), (centerY + (radiusY * kappa)), (centerX + (radiusX * kappa)), (centerY + radiusY), centerX, (centerY + radiusY));
            TokenWriter.WriteText(apStream.InternalStream, "c\n");

            TokenWriter.WriteNumbers(apStream.InternalStream, (centerX - (radiusX * kappa)), centerY + radiusY, centerX - radiusX, (centerY + (radiusY * kappa)), centerX - radiusX, centerY);
            TokenWriter.WriteText(apStream.InternalStream, "c\n");

            TokenWriter.WriteNumbers(apStream.InternalStream, (centerX - radiusX), (centerY - (radiusY * kappa)), centerX - (radiusX * kappa), centerY - radiusY, centerX, centerY - radiusY);
            TokenWriter.WriteText(apStream.InternalStream, "c\n");

            TokenWriter.WriteNumbers(apStream.InternalStream, (centerX + (radiusX * kappa)), centerY - radiusY, centerX + radiusX, (centerY - (radiusY * kappa)), centerX + radiusX, centerY);
            TokenWriter.WriteText(apStream.InternalStream, "c\n");

            // The operator is written only after the whole path has been built, and it is the step
            // that paints the path.
            TokenWriter.WriteText(apStream.InternalStream, lines[paintOperator] + "\n");

            apStream.InternalStream = StreamFilters.Deflate(apStream.InternalStream);

            // The Filter entry declares the stream's encoding, so it must agree with what Deflate
            // produced.
            apStream[PdfNames.Filter] = PdfNames.FlateDecode;

            // The new appearance dictionary holds only the normal (/N) appearance and replaces any
            // previous /AP in the annotation dictionary.
            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = apStream;

            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;

            // The cached appearance object wraps the same stream that was just stored in /AP, so
            // the two stay in step.
            appearance = new PdfAnnotationAppearance(apStream);
        }
    }
}
