/*
 * Reads a polyline annotation's /C line colour, /IC interior colour, /BS width and /CA opacity.
 * CreateAppearance turns these and the /Vertices list into a form XObject stored as /AP /N. The
 * content stream is written in order: optional opacity state, optional rotation scaling, colours,
 * line width, then the path and one painting operator chosen by which colours are present. The
 * polygon subclass shares this code and differs only in closing the path.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfPolylineAnnotation : PdfMarkupAnnotation
    {
        internal PdfPolylineAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            this.annotationType = PdfAnnotationType.Polyline;
        }

        public override PdfVisualRectangle VisualRectangle
        {
            get { return base.VisualRectangle; }
        }

        public PdfColor InteriorColor
        {
            get
            {
                PdfColor interiorColor = null;

                // /IC gives the fill colour. Lengths of 1, 3 and 4 map to gray, RGB and CMYK, and
                // any other length gives null.
                PdfCosArray icElem = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (icElem != null)
                {
                    double[] values = icElem.ToDoubleArray();
                    switch (values.Length)
                    {
                        case 1:
                            interiorColor = new PdfGrayColor(values[0]);
                            break;
                        case 3:
                            interiorColor = new PdfRgbColor((byte)((255 * values[0]) + 0.5), (byte)((255 * values[1]) + 0.5), (byte)((255 * values[2]) + 0.5));
                            break;
                        case 4:
                            interiorColor = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                            break;
                    }
                }

                return interiorColor;
            }
        }

        public PdfColor LineColor
        {
            get
            {
                PdfColor color = null;

                // /C is decoded the same way as /IC, but it gives the stroke colour.
                PdfCosArray cElem = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (cElem != null)
                {
                    double[] values = cElem.ToDoubleArray();
                    switch (values.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(values[0]);
                            break;
                        case 3:
                            color = new PdfRgbColor((byte)((255 * values[0]) + 0.5), (byte)((255 * values[1]) + 0.5), (byte)((255 * values[2]) + 0.5));
                            break;
                        case 4:
                            color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                            break;
                    }
                }

                return color;
            }
        }



        public double LineWidth
        {
            get
            {
                // The width is 1.0 when /BS or its /W entry is missing.
                double width = 1.0;
                PdfCosDictionary bSDict = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bSDict != null)
                {
                    width = bSDict.GetKeyValueAsDouble("/W", 1.0);
                }
                return width;
            }
        }

        internal override void CreateAppearance()
        {
            PdfCosStream aPStream = new PdfCosStream();
            aPStream[PdfNames.Type] = PdfNames.XObject;
            aPStream[PdfNames.Subtype] = PdfNames.Form;
            aPStream[PdfNames.FormType] = new PdfCosNumber(1.0);
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            string extGState = "";
            double opacity = Opacity;
            // An ExtGState is added only when the opacity is below 1. It sets both the stroke (CA)
            // and fill (ca) alpha under the resource name /Opacity, which the gs operator then
            // selects.
            if (opacity < 1 && opacity >= 0)
            {
                PdfCosDictionaryContainer opacityState = new PdfCosDictionaryContainer();
                opacityState[PdfNames.Type] = PdfNames.ExtGState;
                opacityState[PdfNames.CA] = new PdfCosNumber(opacity);
                opacityState[PdfNames.ca] = new PdfCosNumber(opacity);
                PdfCosDictionary extGSDict = new PdfCosDictionary();
                extGSDict["/Opacity"] = opacityState;
                resources[PdfNames.ExtGState] = extGSDict;
                extGState = "/Opacity gs\r\n";
            }

            aPStream[PdfNames.Resources] = resources;
            aPStream.InternalStream = new PdfBlockStream();
            TokenWriter.WriteText(aPStream.InternalStream, extGState);

            PdfStandardRectangle r = Rectangle;

            double w = r.Width;
            double h = r.Height;

            int rotation = Rotation;
            double sx;
            double sy;
            // Quarter turns swap the box sizes and prepend a scaling cm. A 200 by 50 rectangle
            // gives w 50 and h 200, so sx = 4 and sy = 0.25, and the stream gets 0.25 0 0 4 0 0
            // cm.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                w = r.Height;
                h = r.Width;

                sx = r.Width / w;
                sy = r.Height / h;
                TokenWriter.WriteNumbers(aPStream.InternalStream, new double[] { sy, 0, 0, sx });
                TokenWriter.WriteText(aPStream.InternalStream, "0 0 cm\n");
            }

            double[] bBox = { 0, 0, w, h };
            aPStream[PdfNames.BBox] = new PdfCosArray(bBox);
            double[] matrix = GraphicsHelper.GetUnrotationMatrix(bBox, rotation);
            aPStream[PdfNames.Matrix] = new PdfCosArray(matrix);
            double lineWidth = LineWidth;
            // Index 0 paints nothing, 1 fills, 2 strokes and 3 fills and strokes.
            string[] ops = { "", "f", "S", "B" };
            int opIndex = 0;

            // A line colour counts only with a positive width, which sets index 2. An interior
            // colour then adds 1, giving 3 (B), or 1 (f) when it is the only colour.
            if (LineColor != null && lineWidth > 0)
            {
                int count = LineColor.Encode(doubleBuffer, 0);
                TokenWriter.WriteColor(aPStream.InternalStream, doubleBuffer, 0, count, true);
                opIndex = 2;
            }

            if (InteriorColor != null)
            {
                int count = InteriorColor.Encode(doubleBuffer, 0);
                TokenWriter.WriteColor(aPStream.InternalStream, doubleBuffer, 0, count, false);
                opIndex++;
            }

            // The width is written whenever it is positive, even without a line colour.
            if (lineWidth > 0)
            {
                TokenWriter.WriteNumbers(aPStream.InternalStream, new double[] { lineWidth });
                TokenWriter.WriteText(aPStream.InternalStream, "w\n");
            }

            PdfCosArray vertices = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
            if (vertices != null)
            {
                if (vertices.Length > 0)
                {
                    double[] points = vertices.ToDoubleArray();
                    if (points.Length > 1)
                    {
                        // Vertices are in page space and are shifted by the rectangle's lower-left
                        // corner into form space. For example, with LLX and LLY at 5, the vertices
                        // 10 10 50 10 50 40 become 5 5 m, 45 5 l and 45 35 l.
                        double x = points[0] - r.LLX;
                        double y = points[1] - r.LLY;
                        TokenWriter.WriteNumbers(aPStream.InternalStream, new double[] { x, y });
                        TokenWriter.WriteText(aPStream.InternalStream, "m\n");
                    }
                    for (int i = 2; i < points.Length; i += 2)
                    {
                        double x = points[i] - r.LLX;
                        double y = points[i + 1] - r.LLY;

                        TokenWriter.WriteNumbers(aPStream.InternalStream, new double[] { x, y });
                        TokenWriter.WriteText(aPStream.InternalStream, "l\n");
                    }

                    // At least two points are needed before a painting operator is written. A
                    // polygon closes the path with h first, so its last edge joins back to the
                    // start.
                    if (points.Length > 3)
                    {
                        if (this.annotationType == PdfAnnotationType.Polygon)
                        {
                            TokenWriter.WriteText(aPStream.InternalStream, "h ");
                        }
                        TokenWriter.WriteText(aPStream.InternalStream, ops[opIndex] + "\n");
                    }
                }
            }

            // The stream is compressed only after the path is complete. The /AP entry and the
            // cached appearance are replaced together.
            aPStream.InternalStream = StreamFilters.Deflate(aPStream.InternalStream);
            aPStream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = aPStream;
            AnnotationDictionary[PdfNames.AP] = ap;
            appearance = new PdfAnnotationAppearance(aPStream);

        }
    }
}
