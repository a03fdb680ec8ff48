/*
 * Wraps a rubber stamp annotation and builds a standard appearance from its stamp name.
 * CreateAppearance renders the uppercased name in 10-point Helvetica Bold into a text form. It
 * then writes a normal appearance stream that fills and strokes a rounded rectangle in the /C
 * color and places the text form inside it, with optional opacity. Setting the rectangle
 * regenerates the appearance only when StampName is one of the names PdfRubberStampAnnotationName
 * recognizes. StampName decodes the /Name entry, and Color maps the /C array by component count.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a rubber stamp annotation that can be used to mark a PDF page as approved, rejected, or in some other status.
    /// </summary>
    public class PdfRubberStampAnnotation : PdfMarkupAnnotation
    {
        internal PdfRubberStampAnnotation(PdfCosDictionary cosDictionary) :
            base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.RubberStamp;
        }

        internal override void CreateAppearance()
        {
            // Whatever appearance existed before is replaced and treated as standard from here on.
            this.isStandardAppearance = true;
            // A missing or empty name becomes a single space, so there is still a string to
            // measure and draw.
            string text = (!string.IsNullOrEmpty(this.StampName) ? this.StampName : " ").ToUpper();

            PdfStandardFont textFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
            // The text form is exactly as wide as the measured text and as tall as the font size,
            // 10.
            PdfFormXObject textForm = new PdfFormXObject(textFont.GetTextWidth(text), textFont.Size);

            PdfStringAppearanceOptions strAppearOptions = new PdfStringAppearanceOptions();
            strAppearOptions.Font = textFont;
            strAppearOptions.Brush = new PdfBrush(this.Color);

            PdfStringLayoutOptions strLayoutOptions = new PdfStringLayoutOptions();
            // Anchoring at the form's center with center/middle alignment places the text in the
            // middle of its own form.
            strLayoutOptions.X = textForm.Width / 2;
            strLayoutOptions.Y = textForm.Height / 2;
            strLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
            strLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            textForm.Graphics.DrawString(text, strAppearOptions, strLayoutOptions);
            textForm.Graphics.CompressAndClose();

            //create stream resources
            PdfCosStream cosStream = new PdfCosStream();

            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Form;
            cosStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosDictionary xObjectDictionary = new PdfCosDictionary();
            xObjectDictionary["/StampText"] = textForm.ContentStreamContainer;

            PdfCosArray procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procset;
            resources[PdfNames.XObject] = xObjectDictionary;

            string code = "";

            // Same rule as elsewhere: opacity in [0, 1) adds an /Opacity ExtGState setting both CA
            // and ca, and any other value writes no gs.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer gs = new PdfCosDictionaryContainer();
                gs[PdfNames.Type] = PdfNames.ExtGState;
                gs[PdfNames.CA] = new PdfCosNumber(Opacity);
                gs[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary extGState = new PdfCosDictionary();
                extGState["/Opacity"] = gs;

                resources[PdfNames.ExtGState] = extGState;


                code = "/Opacity gs\r\n";
            }

            cosStream[PdfNames.Resources] = resources;

            //stream content
            PdfBlockStream cosStreamData = (PdfBlockStream)(cosStream.InternalStream = new PdfBlockStream());
            TokenWriter.WriteText(cosStreamData, code);

            double[] ctm = this.Rectangle.ToArray();
            // Absolute differences of the rectangle's coordinates give a positive width and height
            // whatever order the corners are stored in.
            double[] bbox = new double[] { 0, 0, Math.Abs(ctm[2] - ctm[0]), Math.Abs(ctm[3] - ctm[1]) };
            
            // Quarter-turn rotations swap the bbox dimensions, and the matrix from
            // GetUnrotationMatrix is stored as /Matrix.
            if (this.Rotation == 90 || this.Rotation == -90 || this.Rotation == 270 || this.Rotation == -270)
            {
                double w = bbox[2];
                bbox[2] = bbox[3];
                bbox[3] = w;
            }

            cosStream[PdfNames.BBox] = new PdfCosArray(bbox);

            double[] tm = GraphicsHelper.GetUnrotationMatrix(bbox, this.Rotation);
            cosStream[PdfNames.Matrix] = new PdfCosArray(tm);

            PdfColor color = this.Color;
            // Drawing and compression happen only when a color exists. Otherwise the stream holds
            // just the optional gs line, stays uncompressed and gets no /Filter.
            if (color != null)
            {
                // The encoded component count is reused for both stroke and fill, so border and
                // background share one color.
                int doubleBufferOffset = color.Encode(this.doubleBuffer, 0);
                GraphicsHelper.SetStrokeColorSpace(cosStreamData, color.ColorSpace.Name);
                GraphicsHelper.SetStrokeColor(cosStreamData, color.ColorSpace, doubleBuffer, 0, doubleBufferOffset);
                GraphicsHelper.SetFillColorSpace(cosStreamData, color.ColorSpace.Name);
                GraphicsHelper.SetFillColor(cosStreamData, color.ColorSpace, doubleBuffer, 0, doubleBufferOffset);
                GraphicsHelper.SetLineWidth(cosStreamData, 1);
                // The rectangle is inset 1 unit on each side, with a 1-unit line width.
                GraphicsHelper.DrawRoundedRectangle(cosStreamData, 1, 1, bbox[2] - 2, bbox[3] - 2, 5, 5, 0);
                GraphicsHelper.FillAndStrokePath(cosStreamData);
                // This matrix maps y to 10 − y before the text form is placed.
                GraphicsHelper.ConcatMatrix(cosStreamData, 1, 0, 0, -1, 0, 10);
                // The text form is placed at x = 4. Its scale factors are (bbox width − 8) / text
                // width and bbox height / text height. For example, a 120×40 bbox with a 60×10
                // text form gives 112/60 and 4.
                GraphicsHelper.DrawXObject(cosStreamData, "/StampText", 4, 0, textForm.Width, textForm.Height, 0, (bbox[2] - 8) / textForm.Width, bbox[3] / textForm.Height, 1, 1);
                //flatedecode stream
                cosStream.InternalStream = StreamFilters.Deflate(cosStream.InternalStream);
                cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
            }

            //normal N stream

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = cosStream;
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;

            // The appearance field wraps the same stream stored under /AP /N.
            this.appearance = new PdfAnnotationAppearance(cosStream);
        }

        /// <summary>
        /// Gets the stamp name.
        /// </summary>
        public string StampName
        {
	        get
	        {
                // /Name defaults to "/", so Substring(1) always drops the leading slash and a
                // missing name yields an empty string before unescaping.
                return SyntaxHelper.UnescapeName(AnnotationDictionary.GetKeyValueAsString("/Name", "/").Substring(1));
	        }
        }

        /// <summary>
        /// Gets the opacity to be used in drawing the appearance.
        /// </summary>
        public override double Opacity
        {
	        // Only returns the base value; the override adds no behavior of its own.
	        get
	        {
	            return base.Opacity;
	        }
        }

        /// <summary>
        /// Gets the color of the title background and border in CMYK or RGB color space.
        /// </summary>
        public PdfColor Color
        {
            get
            {
                PdfColor color = null;

                // A missing /C, or a length other than 1, 3 or 4, returns null, and
                // CreateAppearance then draws neither border nor text.
                PdfCosArray cArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (cArray != null)
                {
                    double[] c = cArray.ToDoubleArray();

                    switch (c.Length)
                    {
                        case 1:

                            color = new PdfGrayColor(c[0]);
                            break;
                        case 3:

                            color = new PdfRgbColor((byte)(255 * c[0] + 0.5),
                                                    (byte)(255 * c[1] + 0.5),
                                                    (byte)(255 * c[2] + 0.5));
                            break;
                        case 4:

                            color = new PdfCmykColor(c[0], c[1], c[2], c[3]);
                            break;
                    }
                }

                return color;
            }
        }

        internal override PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                base.Rectangle = value;

                // Only standard stamp names are regenerated on resize, so other stamps keep their
                // existing appearance.
                if (PdfRubberStampAnnotationName.IsStandardName(this.StampName))
                {
                    this.CreateAppearance();
                }
            }
        }
    }
}
