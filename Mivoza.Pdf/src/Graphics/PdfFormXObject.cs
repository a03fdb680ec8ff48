/*
 * Builds and wraps PDF form XObject streams in three ways: as an empty form of a given size, as a
 * form loaded from an existing stream, or as a form that draws one image upright according to its
 * orientation. Each constructor points a PdfGraphics at the form's own COS stream, so drawing
 * writes into the form's content. Width and Height are not kept in fields; they are read back from
 * the stored /BBox. A form built from scratch gets a /BBox at the origin, a /Resources dictionary
 * holding a /ProcSet list and a new block stream as its body. A loaded form keeps its dictionary
 * entries and only has /Subtype forced to /Form.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a form XObject. Form XObject is a self-contained body of graphical objects that can be reused.
    ///</summary>
    public class PdfFormXObject : PdfContentStreamContainer
    {
        /// <summary>
        /// Drawing surface bound to this form; its ContentStream is the form's own COS stream, so
        /// everything drawn through it lands in the form.
        /// </summary>
        PdfGraphics graphics;

        /// <summary>
        /// Wrapper of the /Group dictionary, set only by the stream constructor when that entry is
        /// a dictionary, and null otherwise.
        /// </summary>
        PdfGroupXObject group;

        PdfStructureElement structureElement;

        ///<summary>
        ///Creates new instance of the Form XObject.
        ///</summary>
        ///<param name="width">Width of the form XObject.</param>
        ///<param name="height">Height of the form XObject.</param>
        public PdfFormXObject(double width, double height)
            : base(new PdfCosStream())
        {
            contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

            var cosArray = new PdfCosArray(new double[] {
				0,
				0,
				width,
				height});
            // The box is anchored at the origin, so Width and Height later read back exactly the
            // width and height passed here.
            contentStreamContainer[PdfNames.BBox] = cosArray;

            var procSetArray = new PdfCosArray();
            procSetArray.Add(new PdfCosName("/PDF"));
            procSetArray.Add(new PdfCosName("/Text"));
            procSetArray.Add(new PdfCosName("/ImageB"));
            procSetArray.Add(new PdfCosName("/ImageC"));

            var cosResources = new PdfCosDictionary();
            cosResources[PdfNames.ProcSet] = procSetArray;
            contentStreamContainer[PdfNames.Resources] = cosResources;

            graphics = new PdfGraphics(this);
            graphics.ContentStream = contentStreamContainer as PdfCosStream;
            // A new block stream becomes the body so later graphics calls have somewhere to write;
            // it must be set before the coordinate-space call, which receives this stream.
            graphics.ContentStream.InternalStream = new PdfBlockStream();
            GraphicsHelper.SetVisualCoordinateSpace(graphics.ContentStream.InternalStream, 0, 0, width, height, 0);
        }

        ///<summary>
        ///Creates new instance of the Form XObject from an existing stream.
        ///</summary>
        ///<param name="cosFormXObject">Stream containing form XObject.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFormXObject(PdfCosStream cosFormXObject)
            : base(cosFormXObject)
        {
            // The /Subtype is overwritten even if the stream held another value, while the
            // stream's loaded InternalStream is left in place.
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
            graphics = new PdfGraphics(this);
            graphics.ContentStream = contentStreamContainer as PdfCosStream;
            // A /Group entry that is missing or is not a dictionary leaves group null.
            var pdfCosDictionary = contentStreamContainer[PdfNames.Group] as PdfCosDictionary;
            
            if (pdfCosDictionary != null)
            {
                group = PdfGroupXObject.Create(pdfCosDictionary);
            }
        }

        internal PdfFormXObject(PdfImage image)
            : base(new PdfCosStream())
        {
            contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
            // Logical sizes swap the stored width and height for the four rotated orientations;
            // for example, a 400x300 image tagged RightTop gives width 300 and height 400, so the
            // /BBox is [0 0 300 400].
            double width = image.LogicalWidth;
            double height = image.LogicalHeight;
            var cosArray = new PdfCosArray(new double[] {
				0,
				0,
				width,
				height});
            contentStreamContainer[PdfNames.BBox] = cosArray;
            var procSetArray = new PdfCosArray();
            procSetArray.Add(new PdfCosName("/PDF"));
            procSetArray.Add(new PdfCosName("/Text"));
            procSetArray.Add(new PdfCosName("/ImageB"));
            procSetArray.Add(new PdfCosName("/ImageC"));
            var cosResources = new PdfCosDictionary();
            cosResources[PdfNames.ProcSet] = procSetArray;
            contentStreamContainer[PdfNames.Resources] = cosResources;
            graphics = new PdfGraphics(this);
            graphics.ContentStream = contentStreamContainer as PdfCosStream;
            graphics.ContentStream.InternalStream = new PdfBlockStream();
            GraphicsHelper.SetVisualCoordinateSpace(graphics.ContentStream.InternalStream, 0, 0, width, height, 0);
            // The orientation is captured and the image is set to TopLeft while drawing, so during
            // DrawImage its LogicalWidth and LogicalHeight equal its stored Width and Height.
            PdfImageOrientation g = image.Orientation;
            image.Orientation = PdfImageOrientation.TopLeft;
            // Bottom cases turn 180 degrees and Left/Right cases turn plus or minus 90, with a
            // horizontal flip added for TopRight, BottomLeft, LeftTop and RightBottom.
            switch (g)
            {
                case PdfImageOrientation.TopLeft:
                    {
                        graphics.DrawImage(image, 0, 0, width, height);
                        break;
                    }
                case PdfImageOrientation.TopRight:
                    {
                        PdfSize f = graphics.DrawImage(image, 0, 0, width, height, 0, PdfFlipDirection.HorizontalFlip);
                        break;
                    }
                case PdfImageOrientation.BottomRight:
                    {
                        graphics.DrawImage(image, width, height, width, height, 180);
                        break;
                    }
                case PdfImageOrientation.BottomLeft:
                    {
                        PdfSize d = graphics.DrawImage(image, width, height, width, height, 180, PdfFlipDirection.HorizontalFlip);
                        break;
                    }
                case PdfImageOrientation.LeftTop:
                    {
                        PdfSize c = graphics.DrawImage(image, width, 0, width, height, -90, PdfFlipDirection.HorizontalFlip);
                        break;
                    }
                case PdfImageOrientation.RightTop:
                    {
                        // In the RightTop example the form is 300 wide, so the image is placed at
                        // (300, 0) with size 400 by 300, its stored dimensions, and turned -90
                        // degrees.
                        PdfSize b = graphics.DrawImage(image, width, 0, height, width, -90);
                        break;
                    }
                case PdfImageOrientation.RightBottom:
                    {
                        PdfSize a = graphics.DrawImage(image, 0, height, width, height, 90, PdfFlipDirection.HorizontalFlip);
                        break;
                    }
                case PdfImageOrientation.LeftBottom:
                    {
                        graphics.DrawImage(image, 0, height, height, width, 90);
                        break;
                    }
                // Any other enum value draws the image unrotated, the same as TopLeft.
                default:
                    graphics.DrawImage(image, 0, 0, width, height);
                    break;
            }
            // Restores the caller's orientation so the image object is handed back unchanged.
            image.Orientation = g;
        }

        ///<summary>
        ///Width of the form XObject.
        ///</summary>
        public virtual double Width
        {
            get
            {
                // Width is right minus left of /BBox; for example, [10 20 110 70] gives 100, and
                // Height gives 70 - 20 = 50.
                PdfCosArray cosArray = contentStreamContainer[PdfNames.BBox] as PdfCosArray;
                double left = cosArray.GetElementAsNumber(0);
                return cosArray.GetElementAsNumber(2) - left;
            }
        }

        ///<summary>
        ///Height of the form XObject.
        ///</summary>
        public virtual double Height
        {
            get
            {
                PdfCosArray cosArray = contentStreamContainer[PdfNames.BBox] as PdfCosArray;
                double bottom = cosArray.GetElementAsNumber(1);
                return cosArray.GetElementAsNumber(3) - bottom;
            }
        }

        ///<summary>
        ///Underlying <see cref="PdfGraphics"/> object.
        ///</summary>
        public PdfGraphics Graphics
        {
            get
            {
                return graphics;
            }
        }

        ///<summary>
        ///If tagging is enabled, gets <see cref="PdfStructureElement"/> object which represents the structure element containing this image as a content item.
        ///</summary>
        public PdfStructureElement StructureElement
        {
            get
            {
                return structureElement;
            }
        }
    }
}
