/*
 * Wraps a redaction annotation dictionary and builds its appearance streams from it. The getters
 * read the interior color from /IC, the border color from /C and the border width from /BS /W.
 * Setting the rectangle calls CreateAppearance, which writes a normal appearance that draws the
 * border rectangle. It then calls CreateOverlayAppearance, whose form becomes both the rollover
 * (/R) and down (/D) appearance. The overlay either scales and draws the /RO stream captured at
 * construction, or fills the rectangle with the interior color. Both forms take their bounding box
 * from the rectangle, swapping width and height for quarter-turn rotations, and are
 * Flate-compressed.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a redaction annotation that is used to mark content on a PDF page for redaction.
    /// </summary>
    public class PdfRedactionAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Form wrapping the /RO stream read at construction; stays null when there is none, and
        /// the overlay then falls back to a filled rectangle.
        /// </summary>
        PdfFormXObject form;

        internal PdfRedactionAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.Redaction;

            // Only a stream value counts; any other type stored under /RO leaves form null.
            PdfCosStream ro = cosDictionary[PdfNames.RO] as PdfCosStream;
            if (ro != null)
            {
                form = new PdfFormXObject(ro);
            }
        }

        /// <summary>
        /// Gets the RGB value of the interior color of the overlay text.
        /// </summary>
        public PdfRgbColor OverlayInteriorColor
        {
            get
            {
                PdfRgbColor color = null;

                // A missing or non-array /IC entry makes the getter return null.
                PdfCosArray cArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (cArray != null)
                {
                    double[] c = cArray.ToDoubleArray();

                    // Components in the 0..1 range are scaled to bytes with rounding: 0.5 gives
                    // 255*0.5+0.5 = 128 after truncation. One value is repeated into all three
                    // channels. Four values use only their first three. Any other count returns
                    // null.
                    switch (c.Length)
                    {
                        case 1:
                            color = new PdfRgbColor((byte)(255 * c[0] + 0.5),
                                                    (byte)(255 * c[0] + 0.5),
                                                    (byte)(255 * c[0] + 0.5));
                            break;
                        case 3:
                        case 4:
                            color = new PdfRgbColor((byte)(255 * c[0] + 0.5),
                                                    (byte)(255 * c[1] + 0.5),
                                                    (byte)(255 * c[2] + 0.5));
                            break;
                    }
                }

                return color;
            }
        }

        /// <summary>
        /// Gets the color of the border.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;

                // /C arrays are mapped by length: 1 to gray, 3 to RGB and 4 to CMYK. Other
                // lengths, or a missing entry, give null, and null means no border is stroked.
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

                            // Same rounding as the interior color: a component of 1.0 becomes 255
                            // and 0 becomes 0.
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

        /// <summary>
        /// Gets the border width of the annotation.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // Defaults to 1 when /BS is missing, and GetKeyValueAsDouble also falls back to 1
                // when /BS has no /W.
                double borderWidth = 1;

                PdfCosDictionary appearanceCharacteristicsDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (appearanceCharacteristicsDictionary != null)
                {
	                borderWidth = appearanceCharacteristicsDictionary.GetKeyValueAsDouble("/W", 1);
                }

                return borderWidth;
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
                // Rebuilding after every assignment keeps the bounding box and border geometry in
                // step with the new size.
                CreateAppearance();
	        }
        }

        internal override void CreateAppearance()
        {
            PdfCosStream cosStream = new PdfCosStream();

            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Form;
            cosStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procset;

            string code = "";

            // An opacity in [0, 1) adds an ExtGState named /Opacity that sets both stroking (CA)
            // and non-stroking (ca) alpha. An opacity of 1 or outside that range writes no gs
            // operator.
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

            PdfStandardRectangle rect = Rectangle;

            double width = rect.Width;
            double height = rect.Height;
            int rotation = Rotation;
            // Quarter-turn rotations swap the dimensions so the form is built unrotated. For
            // example, a 100×40 rectangle with rotation 90 gives a bbox of 0 0 40 100, and /Matrix
            // then comes from GetUnrotationMatrix for that bbox and rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = rect.Height;
                height = rect.Width;
            }

            double[] bbox = new double[] { 0, 0, width, height };

            cosStream[PdfNames.BBox] = new PdfCosArray(bbox);

            double[] tm = GraphicsHelper.GetUnrotationMatrix(bbox, rotation);
            cosStream[PdfNames.Matrix] = new PdfCosArray(tm);

            cosStream.InternalStream = new PdfBlockStream();

            PdfBlockStream cosStreamData = (PdfBlockStream)cosStream.InternalStream;
            TokenWriter.WriteText(cosStreamData, code);

            double borderWidth = BorderWidth;

            // Painting operator by index: 0 leaves the path unpainted, 1 fills, 2 strokes, 3 fills
            // and strokes. This method only reaches 0 or 2.
            string[] operators = new string[] { "", "f", "S", "B" };
            uint operatorIndex = 0;
            PdfColor color = BorderColor;
            // The stroke color is written, and the path stroked, only when a border color exists
            // and the width is positive. Without a color the rectangle is built but never painted.
            if (color != null && borderWidth > 0)
            {
                int len = color.Encode(doubleBuffer, 0);
                TokenWriter.WriteColor(cosStreamData, doubleBuffer, 0, len, true);
                operatorIndex = 2;
            }

            // A width of zero or less writes no w operator, so the graphics state default applies.
            if (borderWidth > 0)
            {
                TokenWriter.WriteNumbers(cosStreamData, new double[] { borderWidth });
                TokenWriter.WriteText(cosStreamData, "w\n");
            }

            // The rectangle is inset by half the border width so the stroke stays inside the bbox.
            // Width 1 on a 100×40 bbox gives 0.5 0.5 99 39 re.
            TokenWriter.WriteNumbers(cosStreamData, new double[] { borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth });
            TokenWriter.WriteText(cosStreamData, "re\n");
            TokenWriter.WriteText(cosStreamData, operators[operatorIndex] + "\n");

            cosStream.InternalStream = StreamFilters.Deflate(cosStream.InternalStream);
            cosStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = cosStream;

            // The overlay is built after /N is complete, and one stream object is shared by /R and
            // /D.
            PdfCosStream formStream = CreateOverlayAppearance();

            appearanceDictionary[PdfNames.R] = formStream;
            appearanceDictionary[PdfNames.D] = formStream;

            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;

            // Only the normal stream is wrapped as this annotation's appearance; the overlay lives
            // only in the /AP dictionary.
            this.appearance = new PdfAnnotationAppearance(cosStream);
        }

        internal PdfCosStream CreateOverlayAppearance()
        {
            PdfCosStream cosStream = new PdfCosStream();

            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Form;
            cosStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procset;

            cosStream[PdfNames.Resources] = resources;

            PdfStandardRectangle rect = Rectangle;

            double width = rect.Width;
            double height = rect.Height;
            int rotation = Rotation;
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = rect.Height;
                height = rect.Width;
            }

            // Same rotation-aware bbox as the normal appearance, so the two forms cover identical
            // areas.
            double[] bbox = new double[] { 0, 0, width, height };

            cosStream[PdfNames.BBox] = new PdfCosArray(bbox);

            double[] tm = GraphicsHelper.GetUnrotationMatrix(bbox, rotation);
            cosStream[PdfNames.Matrix] = new PdfCosArray(tm);

            PdfBlockStream cosStreamData = (PdfBlockStream)(cosStream.InternalStream = new PdfBlockStream());

            // The captured /RO form is registered as /OverlayAppearance and stretched by cm so its
            // own size fills the bbox. A 200×50 form drawn into a 100×40 bbox gives 0.5 0 0 0.8 0
            // 0 cm.
            if (this.form != null)
            {
                PdfCosDictionary xObjectDictionary = new PdfCosDictionary();
                resources[PdfNames.XObject] = xObjectDictionary;

                xObjectDictionary["/OverlayAppearance"] = this.form.ContentStreamContainer;

                TokenWriter.WriteNumbers(cosStreamData, new double[] { width / this.form.Width, 0, 0, height / this.form.Height, 0, 0 });
                TokenWriter.WriteText(cosStreamData, " cm\n/OverlayAppearance Do");
            }
            else
            {
                // Zero width means the rectangle below spans the whole bbox with no inset.
                double borderWidth = 0;
                string[] operators = new string[] { "", "f","S", "B" };
                uint operatorIndex = 0;
                PdfColor color = this.OverlayInteriorColor;
                if (color != null)
                {
                    int len = color.Encode(doubleBuffer, 0);
                    TokenWriter.WriteColor(cosStreamData, doubleBuffer, 0, len, false); //non-stroking operator
                    // Moves the index from 0 to 1 so the rectangle is filled with the interior
                    // color. With no /IC the rectangle is left unpainted.
                    operatorIndex++;
                }

                TokenWriter.WriteNumbers(cosStreamData, new double[] { borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth });
                TokenWriter.WriteText(cosStreamData, "re\n");
                TokenWriter.WriteText(cosStreamData, operators[operatorIndex] + "\n");
            }

            cosStream.InternalStream = StreamFilters.Deflate(cosStream.InternalStream);
            cosStream[PdfNames.Filter] = PdfNames.FlateDecode;

            return cosStream;
        }
    }
}
