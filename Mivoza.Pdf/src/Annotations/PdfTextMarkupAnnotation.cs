/*
 * Implements text markup annotations of four kinds, highlight, underline, strike-out and squiggly,
 * by deriving the kind from the Subtype entry and drawing a matching appearance stream. Setting
 * the rectangle rewrites QuadPoints from its corners and then rebuilds the appearance, which reads
 * the subtype, color, opacity, rectangle and rotation. The stream is compressed and stored as the
 * normal appearance in the annotation dictionary.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfTextMarkupAnnotation. 
    /// </summary>
    public class PdfTextMarkupAnnotation : PdfMarkupAnnotation
    {
        #region Constructors

        internal PdfTextMarkupAnnotation(PdfCosDictionary root)
            : base(root)
        {
        }

        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Get text markup annotation type.
        /// </summary>
        public PdfTextMarkupAnnotationType TextMarkupType
        {
            get
            {
                // Highlight is the fallback: a missing Subtype or one matching none of the four
                // names reports Highlight.
                PdfTextMarkupAnnotationType textMarkupType = PdfTextMarkupAnnotationType.Highlight;
                string subType = AnnotationDictionary.GetKeyValueAsString("/Subtype", "");

                if (subType == "/Highlight")
                {
                    textMarkupType = PdfTextMarkupAnnotationType.Highlight;
                }
                else if (subType == "/Squiggly")
                {
                    textMarkupType = PdfTextMarkupAnnotationType.Squiggly;
                }
                else if (subType == "/StrikeOut")
                {
                    textMarkupType = PdfTextMarkupAnnotationType.StrikeOut;
                }
                else if (subType == "/Underline")
                {
                    textMarkupType = PdfTextMarkupAnnotationType.Underline;
                }

                return textMarkupType;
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
                // The base rectangle is set first because CreateAppearance reads Rectangle to size
                // its bounding box.
                base.Rectangle = value;
                // QuadPoints lists the corners upper-left, upper-right, lower-left, lower-right; a
                // rectangle from (10, 20) to (110, 40) gives 10 40 110 40 10 20 110 20.
                AnnotationDictionary[PdfNames.QuadPoints] = new PdfCosArray(new double[] { value.LLX, value.URY, value.URX, value.URY, value.LLX, value.LLY, value.URX, value.LLY });
                CreateAppearance();
            }
        }

        /// <summary>
        /// Gets the text markup color of annotation.
        /// </summary>
        public PdfColor TextMarkupColor
        {
            get
            {
                PdfColor pdfColor = null;

                // The C entry's length picks the color space; lengths other than 1, 3 or 4, or no
                // C entry, give null and CreateAppearance then draws no marking.
                PdfCosArray cArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (cArray != null)
                {
                    double[] data = cArray.ToDoubleArray();

                    switch (data.Length)
                    {
                        case 1:
                            pdfColor = new PdfGrayColor(data[0]);
                            break;
                        case 3:
                            // Components in 0 to 1 scale to bytes with rounding: 0.5 gives 255 *
                            // 0.5 + 0.5 = 128.
                            pdfColor = new PdfRgbColor((byte)((255.0) * (data[0]) + 0.5), (byte)((255.0) * (data[1]) + 0.5), (byte)((255.0) * (data[2]) + 0.5));
                            break;
                        case 4:
                            pdfColor = new PdfCmykColor(data[0], data[1], data[2], data[3]);
                            break;
                    }
                }

                return pdfColor;
            }
        }
        #endregion Public Properties

        internal override void CreateAppearance()
        {
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1d);

            PdfCosArray array = new PdfCosArray();
            array.Add(PdfNames.PDF);
            PdfCosDictionary resourcesDictionary = new PdfCosDictionary();
            resourcesDictionary[PdfNames.ProcSet] = array;

            // Stays empty when no graphics state is defined, so nothing is written ahead of the
            // drawing.
            string extGStateName = "";

            // Highlights always get a Multiply blend state so the fill multiplies with what lies
            // beneath; other kinds get a state only for opacity in [0, 1).
            if (TextMarkupType == PdfTextMarkupAnnotationType.Highlight)
            {
                PdfCosDictionary extGStateDictionary = new PdfCosDictionaryContainer();
                extGStateDictionary[PdfNames.Type] = PdfNames.ExtGState;
                extGStateDictionary[PdfNames.BM] = PdfNames.Multiply;
                PdfCosDictionary sGStateDictionary = new PdfCosDictionary();
                sGStateDictionary["/MultiplyBlendMode"] = extGStateDictionary;
                resourcesDictionary[PdfNames.ExtGState] = sGStateDictionary;
                extGStateName = "/MultiplyBlendMode gs\r\n";
            }
            else
            {
                if (Opacity < 1 && Opacity >= 0)
                {
                    PdfCosDictionary extGStateDictionary = new PdfCosDictionaryContainer();
                    extGStateDictionary[PdfNames.Type] = PdfNames.ExtGState;
                    // Both CA and ca carry the opacity, covering stroked and filled painting;
                    // Multiply is set as well.
                    extGStateDictionary[PdfNames.CA] = new PdfCosNumber(Opacity);
                    extGStateDictionary[PdfNames.ca] = new PdfCosNumber(Opacity);
                    extGStateDictionary[PdfNames.BM] = PdfNames.Multiply;
                    PdfCosDictionary sGStateDictionary = new PdfCosDictionary();
                    sGStateDictionary["/Opacity"] = extGStateDictionary;
                    resourcesDictionary[PdfNames.ExtGState] = sGStateDictionary;
                    extGStateName = "/Opacity gs\r\n";
                }
            }

            appearanceStream[PdfNames.Resources] = resourcesDictionary;

            PdfStandardRectangle bBox = Rectangle;
            double width = bBox.Width;
            double height = bBox.Height;
            int rotation = Rotation;

            // For quarter turns the box swaps sides: a 100 by 20 rectangle at rotation 90 gets
            // BBox 0 0 20 100. Other angles, such as 180, keep the original sizes.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = bBox.Height;
                height = bBox.Width;
            }

            double[] bBox2 = new double[] { 0, 0, width, height };

            appearanceStream[PdfNames.BBox] = new PdfCosArray(bBox2);

            double[] matrix = GraphicsHelper.GetUnrotationMatrix(bBox2, rotation);

            appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            appearanceStream.InternalStream = new PdfBlockStream();

            // The gs operator, when present, is written before any color or path so the state
            // applies to the marking.
            TokenWriter.WriteText(appearanceStream.InternalStream, extGStateName);

            PdfColor color = TextMarkupColor;

            if (color != null)
            {
                // Encode fills doubleBuffer with the color's components and returns how many;
                // WriteColor's flag is false for the filled highlight and true for the stroked
                // lines.
                int count = color.Encode(doubleBuffer, 0);

                switch (TextMarkupType)
                {
                    case PdfTextMarkupAnnotationType.Highlight:
                        // Fills the whole box from 0 0 with width and height.
                        TokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, count, false);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "0 0 ");
                        TokenWriter.WriteNumbers(appearanceStream.InternalStream, width, height);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "re f");
                        break;
                    case PdfTextMarkupAnnotationType.Underline:
                        // A 1-unit line at y 0.5, so the full stroke width sits inside the box
                        // bottom.
                        TokenWriter.WriteText(appearanceStream.InternalStream, "1 w ");
                        TokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, count, true);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "0 0.5 m ");
                        TokenWriter.WriteNumbers(appearanceStream.InternalStream, width);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "0.5 l S");
                        break;
                    case PdfTextMarkupAnnotationType.StrikeOut:
                        // A line across the box at half its height; for height 20 it runs from 0
                        // 10 to width 10.
                        TokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, count, true);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "0 ");
                        TokenWriter.WriteNumbers(appearanceStream.InternalStream, height / 2);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "m ");
                        TokenWriter.WriteNumbers(appearanceStream.InternalStream, width, height / 2);
                        TokenWriter.WriteText(appearanceStream.InternalStream, " l S");
                        break;
                    case PdfTextMarkupAnnotationType.Squiggly:
                        // Segments are 2 units wide and 2 high, alternating between y 2 and y 0
                        // from the origin. For width 7 the points are 2 2, 4 0, 6 2; the loop
                        // stops at 8, so the wave may end up to 2 units short of the right edge.
                        const double segmentSize = 2;

                        TokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, count, true);
                        TokenWriter.WriteText(appearanceStream.InternalStream, "0 0 m ");

                        bool isTop = true;

                        for (double i = segmentSize; i < width; i += segmentSize)
                        {
                            TokenWriter.WriteNumbers(appearanceStream.InternalStream, i, isTop ? segmentSize : 0d);
                            TokenWriter.WriteText(appearanceStream.InternalStream, "l ");
                            isTop = !isTop;
                        }

                        TokenWriter.WriteText(appearanceStream.InternalStream, "S");
                        break;
                }
            }
            // The data is compressed before the Filter entry is set so the entry describes what
            // the stream holds; both must change together.
            appearanceStream.InternalStream = StreamFilters.Deflate(appearanceStream.InternalStream);
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;
            // The stream becomes the N entry of a new appearance dictionary, replacing any
            // existing AP, and the appearance field is rebuilt from it.
            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = appearanceStream;
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
            appearance = new PdfAnnotationAppearance(appearanceStream);
        }
    }
}
