/*
 * Reads a square annotation's interior colour, border colour and border width from its /IC, /C and
 * /BS entries and renders them into a generated normal appearance. Setting Rectangle stores the
 * new bounds and then calls CreateAppearance. That method builds a deflated Form XObject whose
 * bounding box matches the rectangle, adds an opacity graphics state when Opacity is below 1, and
 * draws one inset rectangle that is stroked, filled, both or neither. The colour and width getters
 * reparse the dictionary on every call, so the appearance reflects whatever those entries hold
 * when it is built.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a square or rectangle annotation that displays a rectangle on the page.
    /// </summary>
    public class PdfSquareAnnotation : PdfMarkupAnnotation
    {
        internal PdfSquareAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            annotationType = PdfAnnotationType.Square;
        }

        /// <summary>
        /// Gets the interior color of the annotation.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                Mivoza.Pdf.Graphics.PdfColor result = null;
                PdfCosArray iC = AnnotationDictionary[PdfNames.IC] as PdfCosArray;

                if (iC != null)
                {
                    //array of the color components appropriate to the color space (0 - 1.0 range);
                    //zero numbers for no color (transparent) or one for DeviceGray, three for DeviceRGB, or four for DeviceCMYK

                    double[] array = iC.ToDoubleArray();

                    // The component count picks the colour space; for RGB each 0–1 component is
                    // scaled to a byte with rounding, e.g. 0.5 gives (byte)(127.5 + 0.5) = 128.
                    switch (array.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(array[0]);
                            break;
                        case 3:
                            result = new PdfRgbColor((byte)(255 * array[0] + 0.5), (byte)(255 * array[1] + 0.5), (byte)(255 * array[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(array[0], array[1], array[2], array[3]);
                            break;
                        // An empty array (transparent) or any other length yields null, which
                        // CreateAppearance treats as no fill.
                        default:
                            break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the border color of the annotation.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor result = null;
                PdfCosArray color = AnnotationDictionary[PdfNames.C] as PdfCosArray;

                if (color != null)
                {
                    //array of the color components appropriate to the color space (0 - 1.0 range);
                    //zero numbers for no color (transparent) or one for DeviceGray, three for DeviceRGB, or four for DeviceCMYK

                    double[] array = color.ToDoubleArray();

                    // A null result means no border colour, and CreateAppearance then draws no
                    // stroke.
                    switch (array.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(array[0]);
                            break;
                        // Components are converted exactly as for InteriorColor.
                        case 3:
                            result = new PdfRgbColor((byte)(255 * array[0] + 0.5), (byte)(255 * array[1] + 0.5), (byte)(255 * array[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(array[0], array[1], array[2], array[3]);
                            break;
                        default:
                            break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the width of the border of the annotation.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // Without a /BS dictionary the width is 1, and a /BS that lacks /W also gives 1.
                double result = 1;
                PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                if (bs != null)
                {
                    result = bs.GetKeyValueAsDouble("/W", 1);
                }

                return result;
            }
        }

        internal override Mivoza.Pdf.Graphics.PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                // The appearance is rebuilt after each rectangle change so that /AP matches the
                // new bounds.
                base.Rectangle = value;
                CreateAppearance();
            }
        }

        internal override void CreateAppearance()
        {
            PdfCosStream cos = new PdfCosStream();
            cos[PdfNames.Type] = PdfNames.XObject;
            cos[PdfNames.Subtype] = PdfNames.Form;
            cos[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            //resource dict
            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;
            string graphicsState = "";

            // Only opacities in [0, 1) add an ExtGState named /Opacity, which applies the value to
            // both stroking (CA) and non-stroking (ca) painting. Fully opaque or out-of-range
            // values leave the stream without a gs operator.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer opacityContainer = new PdfCosDictionaryContainer();
                opacityContainer[PdfNames.Type] = PdfNames.ExtGState;
                opacityContainer[PdfNames.CA] = new PdfCosNumber(Opacity);
                opacityContainer[PdfNames.ca] = new PdfCosNumber(Opacity);
                PdfCosDictionary opacityDictionary = new PdfCosDictionary();
                opacityDictionary["/Opacity"] = opacityContainer;

                resources[PdfNames.ExtGState] = opacityDictionary;
                graphicsState = "/Opacity gs\r\n";
            }

            cos[PdfNames.Resources] = resources;

            Mivoza.Pdf.Graphics.PdfStandardRectangle rect = Rectangle;

            double w = rect.Width;
            double h = rect.Height;

            int rotation = Rotation;
            // For quarter-turn rotations, width and height swap. For example, a 100x50 rectangle
            // rotated 90 gets a BBox of 0 0 50 100, and the matrix from GetUnrotationMatrix is
            // computed from this box and the rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                w = rect.Height;
                h = rect.Width;
            }

            double[] bBox = new double[] { 0, 0, w, h };
            cos[PdfNames.BBox] = new PdfCosArray(bBox);

            double[] matrix = NetStandard.GraphicsHelper.GetUnrotationMatrix(bBox, rotation);

            cos[PdfNames.Matrix] = new PdfCosArray(matrix);

            //render content stream

            cos.InternalStream = new Core.PdfBlockStream();
            NetStandard.TokenWriter.WriteText(cos.InternalStream, graphicsState);

            double borderWidth = BorderWidth;

            // Painting operators indexed by opIndex: 0 paints nothing, 1 fills, 2 strokes, 3 fills
            // and strokes.
            string[] ops = new string[] { "", "f", "S", "B" };
            int opIndex = 0;

            // A border sets the index to 2 and an interior colour adds 1, so border plus interior
            // gives 3 (B), interior only gives 1 (f) and neither gives 0. Encode fills
            // doubleBuffer and returns how many components to write.
            if (BorderColor != null && borderWidth > 0)
            {
                int colorSize = BorderColor.Encode(doubleBuffer, 0);
                NetStandard.TokenWriter.WriteColor(cos.InternalStream, doubleBuffer, 0, colorSize, true);
                opIndex = 2;
            }

            if (InteriorColor != null)
            {
                int colorSize = InteriorColor.Encode(doubleBuffer, 0);
                NetStandard.TokenWriter.WriteColor(cos.InternalStream, doubleBuffer, 0, colorSize, false);
                opIndex++;
            }

            // A zero or negative width writes no line width operator, and because of the check
            // above it also produces no stroke.
            if (borderWidth > 0)
            {
                NetStandard.TokenWriter.WriteNumbers(cos.InternalStream, new double[] { borderWidth });
                NetStandard.TokenWriter.WriteText(cos.InternalStream, "w\n");
            }

            // The rectangle is inset by half the border width so the stroke stays inside the box;
            // for example, w=100, h=50 and width 2 give 1 1 98 48 re.
            NetStandard.TokenWriter.WriteNumbers(cos.InternalStream, new double[] { borderWidth / 2, borderWidth / 2, w - borderWidth, h - borderWidth });
            NetStandard.TokenWriter.WriteText(cos.InternalStream, "re\n");
            NetStandard.TokenWriter.WriteText(cos.InternalStream, ops[opIndex] + "\n");

            // The content is compressed and /Filter is set to match, so readers inflate it before
            // parsing.
            cos.InternalStream = NetStandard.StreamFilters.Deflate(cos.InternalStream);
            cos[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary aDictionary = new PdfCosDictionary();
            aDictionary[PdfNames.N] = cos;
            // Replaces any existing /AP with one that holds only this normal appearance, and keeps
            // the appearance field in step with the dictionary.
            AnnotationDictionary[PdfNames.AP] = aDictionary;
            appearance = new PdfAnnotationAppearance(cos);
        }
    }
}
