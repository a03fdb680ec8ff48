/*
 * Wraps a link annotation dictionary. The constructor reads its /A action and its /Dest
 * destination, the getters decode the /C border colour and the /BS border width, and
 * CreateAppearance writes a bordered form XObject into /AP. Setting Destination writes back into
 * the same dictionary and drops any action, and setting Rectangle rebuilds the appearance. The
 * cached fields and the dictionary stay in step only while changes go through these setters.
 */
using System;

using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfLinkAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Filled from /A in the constructor and cleared when a non-null Destination is assigned.
        /// </summary>
        private PdfAction action;
        private PdfDestination destination;

        internal PdfLinkAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {

            // An /A entry that is not a dictionary leaves action null. /A and /Dest are read
            // independently, so both fields may end up set.
            PdfCosDictionary actionDictionary = AnnotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (actionDictionary != null)
            {
                action = PdfAction.CreateAction(actionDictionary);
            }

            PdfCosArray destArray = AnnotationDictionary[PdfNames.Dest] as PdfCosArray;
            if (destArray != null)
            {
                // The first element picks the kind: a number gives a page-number destination, and
                // anything else is taken as a direct page destination. For example, [3 /Fit] is
                // read as a page number.
                PdfCosObject firstItem = destArray[0];
                if (firstItem is PdfCosNumber)
                {
                    destination = new PdfPageNumberDestination(destArray);
                }
                else
                {
                    destination = new PdfPageDirectDestination(destArray);
                }
            }
            else
            {
                // /Dest is tried as an array, then as a string, then as a name, and any other type
                // leaves destination null.
                PdfCosString destString = AnnotationDictionary[PdfNames.Dest] as PdfCosString;
                if (destString != null)
                {
                    destination = new PdfNamedDestination();
                    (destination as PdfNamedDestination).CosName = destString;
                }
                else
                {
                    PdfCosName destName = AnnotationDictionary[PdfNames.Dest] as PdfCosName;
                    if (destName != null)
                    {
                        destination = new PdfNamedDestination();
                        (destination as PdfNamedDestination).CosName = destName;
                    }

                }
            }
            annotationType = PdfAnnotationType.Link;
        }

        public PdfAction Action
        {
            get { return action; }
        }

        /// <summary>
        /// Gets or sets the PdfAnnotationDestination.
        /// If the value is not null, the Action property value is set to null.
        /// </summary>
        public PdfDestination Destination
        {
            get { return destination; }
            set
            {
                // Assigning the current value again changes nothing. Null removes /Dest but keeps
                // any action, while a non-null value writes its array to /Dest and removes both /A
                // and the cached action, so the link carries only the destination.
                if (destination != value)
                {
                    destination = value;
                    if (destination == null)
                    {
                        AnnotationDictionary[PdfNames.Dest] = null;
                        return;
                    }
                    AnnotationDictionary[PdfNames.Dest] = destination.CosArray;
                    AnnotationDictionary[PdfNames.A] = null;
                    action = null;
                }
            }
        }

        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;

                // A /C array of 1, 3 or 4 numbers becomes a gray, RGB or CMYK colour, and any
                // other length, or no /C, gives null. RGB components are scaled to bytes with
                // rounding: 0.5 gives 255 * 0.5 + 0.5 = 128.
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

        public double BorderWidth
        {
            get
            {
                // The width is 1.0 when /BS is absent or has no /W.
                double width = 1.0;
                PdfCosDictionary bSDict = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bSDict != null)
                {
                    width = bSDict.GetKeyValueAsDouble("/W", 1.0);
                }
                return width;
            }
        }

        internal override Graphics.PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                // Every rectangle change regenerates the appearance, so /AP matches the new size.
                base.Rectangle = value;
                CreateAppearance();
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
            aPStream[PdfNames.Resources] = resources;

            PdfStandardRectangle r = Rectangle;

            double w = r.Width;
            double h = r.Height;

            int rotation = Rotation;
            // For quarter-turn rotations the box is built in unrotated space with width and height
            // swapped: a 200 by 50 rectangle at rotation 90 gets BBox 0 0 50 200. Other rotations,
            // such as 180, keep the sizes, and the box and rotation then give the /Matrix through
            // GraphicsHelper.GetUnrotationMatrix.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                w = r.Height;
                h = r.Width;
            }
            double[] bBox = { 0, 0, w, h };
            aPStream[PdfNames.BBox] = new PdfCosArray(bBox);
            double[] matrix = GraphicsHelper.GetUnrotationMatrix(bBox, rotation);
            aPStream[PdfNames.Matrix] = new PdfCosArray(matrix);
            aPStream.InternalStream = new PdfBlockStream();
            double wd = BorderWidth;
            // With no colour, or with a zero or negative width, the content stream stays empty,
            // but the form is still written.
            if (BorderColor != null && wd > 0)
            {
                // Encode fills the inherited doubleBuffer and returns the number of components it
                // wrote. The stroke is centred on the path, so the rectangle is inset by half the
                // width: width 2 on a 100 by 20 box gives 1 1 98 18 re S, whose outer edge meets
                // the box.
                int count = BorderColor.Encode(doubleBuffer, 0);
                TokenWriter.WriteColor(aPStream.InternalStream, doubleBuffer, 0, count, true);
                TokenWriter.WriteNumbers(aPStream.InternalStream, new double[] { wd });
                TokenWriter.WriteText(aPStream.InternalStream, "w\n");
                TokenWriter.WriteNumbers(aPStream.InternalStream, new double[] { wd / 2, wd / 2, w - wd, h - wd });
                TokenWriter.WriteText(aPStream.InternalStream, "re S\n");
            }
            // Compression runs after all content is written, and /Filter is set to match it. The
            // new dictionary replaces any earlier /AP, and the cached appearance is rebuilt from
            // the same stream.
            aPStream.InternalStream = StreamFilters.Deflate(aPStream.InternalStream);
            aPStream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = aPStream;
            AnnotationDictionary[PdfNames.AP] = ap;
            appearance = new PdfAnnotationAppearance(aPStream);
        }
    }
}
