/*
 * Reads a line annotation's stroke color (/C), interior color (/IC), width (/BS /W) and end
 * symbols (/LE) from its dictionary. CreateAppearance turns these into a compressed form XObject
 * stored under /AP /N. The two endpoints come from /L and are shifted into form space.
 * CreateStartSymbol and CreateEndSymbol draw a symbol at each end and return where the straight
 * segment should begin or stop. The symbol subpaths carry no paint operator of their own, so the
 * single operator written after the line paints the symbols and the line together, with the same
 * colors.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents line annotation.
	/// </summary>
	public class PdfLineAnnotation : PdfMarkupAnnotation
	{
		internal PdfLineAnnotation(PdfCosDictionary pCosDictionary)
			: base(pCosDictionary)
		{
			annotationType = PdfAnnotationType.Line;
		}

		/// <summary>
		/// Gets current interior color of the line. If the interior color is not set, returns null.
		/// </summary>
		public PdfColor InteriorColor
		{
			// Decodes /IC the same way LineColor decodes /C: one number is gray, three are RGB
			// (each rounded to a byte) and four are CMYK. Any other count, or a missing entry,
			// gives null.
			get
			{
				PdfColor color = null;
				PdfCosArray colorArray = this.AnnotationDictionary[PdfNames.IC] as PdfCosArray;
				if (colorArray != null)
				{
					double[] doubleArray = colorArray.ToDoubleArray();

					switch (doubleArray.Length)
					{
						case 1:
							color = new PdfGrayColor(doubleArray[0]);
							break;
						case 3:
							color = new PdfRgbColor((byte)(255 * doubleArray[0] + 0.5), (byte)(255 * doubleArray[1] + 0.5), (byte)(255 * doubleArray[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(doubleArray[0], doubleArray[1], doubleArray[2], doubleArray[3]);
							break;
					}
				}

				return color;
			}
		}

		/// <summary>
		/// Gets current color of the line border. If the border is not set, returns null.
		/// </summary>
		public PdfColor LineColor
		{
			get
			{
				PdfColor color = null;
				PdfCosArray colorArray = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (colorArray != null)
				{
					double[] doubleArray = colorArray.ToDoubleArray();

					switch (doubleArray.Length)
					{
						case 1:
							color = new PdfGrayColor(doubleArray[0]);
							break;
						case 3:
							color = new PdfRgbColor((byte)(255 * doubleArray[0] + 0.5), (byte)(255 * doubleArray[1] + 0.5), (byte)(255 * doubleArray[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(doubleArray[0], doubleArray[1], doubleArray[2], doubleArray[3]);
							break;
					}
				}

				return color;
			}
		}

		/// <summary>
		/// Gets the current width of the line which draws the annotation.
		/// </summary>
		public double LineWidth
		{
			get
			{
				// Stays 1 when /BS is missing or has no /W.
				double width = 1;
				PdfCosDictionary borderStyle = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (borderStyle != null)
				{
					width = borderStyle.GetKeyValueAsDouble("/W", 1);
				}
				return width;
			}
		}

		/// <summary>
		/// Gets current type of the start line symbol.
		/// </summary>
		public PdfLineEndSymbol StartLineSymbol
		{
			// Reads the first name in /LE. A missing /LE, or a name other than the four compared
			// here, gives None.
			get
			{
				PdfLineEndSymbol lineSymbol = PdfLineEndSymbol.None;
				PdfCosArray lineEndings = this.AnnotationDictionary.GetKeyValueAsArray("/LE", null);
				if (lineEndings != null)
				{
					string value = (lineEndings[0] as PdfCosName).Value;
					if (value == "/None")
					{
						lineSymbol = PdfLineEndSymbol.None;
					}
					else if (value == "/Circle")
					{
						lineSymbol = PdfLineEndSymbol.Circle;
					}
					else if (value == "/ClosedArrow")
					{
						lineSymbol = PdfLineEndSymbol.ClosedArrow;
					}
					else if (value == "/OpenArrow")
					{
						lineSymbol = PdfLineEndSymbol.OpenArrow;
					}
				}
				return lineSymbol;
			}
		}

		/// <summary>
		/// Gets current type of the end line symbol.
		/// </summary>
		public PdfLineEndSymbol EndLineSymbol
		{
			// Same as StartLineSymbol, but for the second /LE entry.
			get
			{
				PdfLineEndSymbol lineSymbol = PdfLineEndSymbol.None;
				PdfCosArray lineEndings = this.AnnotationDictionary.GetKeyValueAsArray("/LE", null);
				if (lineEndings != null)
				{
					string value = (lineEndings[1] as PdfCosName).Value;
					if (value == "/None")
					{
						lineSymbol = PdfLineEndSymbol.None;
					}
					else if (value == "/Circle")
					{
						lineSymbol = PdfLineEndSymbol.Circle;
					}
					else if (value == "/ClosedArrow")
					{
						lineSymbol = PdfLineEndSymbol.ClosedArrow;
					}
					else if (value == "/OpenArrow")
					{
						lineSymbol = PdfLineEndSymbol.OpenArrow;
					}
				}
				return lineSymbol;
			}
		}

		/// <summary>
		/// Gets visual rectangle of the annotation appearance which has coordinates relatively to the top-left corner of the page area.
		/// </summary>
		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}
		}

		/// <summary>
		/// Creates an apearance for the line annotation based on the line color, interior color and line width.
		/// </summary>
		internal override void CreateAppearance()
		{
			PdfCosStream xObject = new PdfCosStream();

			xObject[PdfNames.Type] = PdfNames.XObject;
			xObject[PdfNames.Subtype] = PdfNames.Form;
			xObject[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			string content = "";

			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer alphaDictionary = new PdfCosDictionaryContainer();
				alphaDictionary[PdfNames.Type] = PdfNames.ExtGState;
				alphaDictionary[PdfNames.CA] = new PdfCosNumber(Opacity);
				alphaDictionary[PdfNames.ca] = new PdfCosNumber(Opacity);
				PdfCosDictionary extGState = new PdfCosDictionary();
				extGState["/Opacity"] = alphaDictionary;
				resources[PdfNames.ExtGState] = extGState;
				content = "/Opacity gs\r\n";
			}

			xObject[PdfNames.Resources] = resources;

			xObject.InternalStream = new PdfBlockStream();

			TokenWriter.WriteText(xObject.InternalStream, content);

			PdfStandardRectangle imageRectangle = this.Rectangle;
			double imageWidth = imageRectangle.Width;
			double imageHeight = imageRectangle.Height;

			int rotation = this.Rotation;
			// Quarter-turn rotations swap the BBox width and height and write a scaling cm first.
			// For example, a 200×100 Rect yields "0.5 0 0 2 0 0 cm".
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				imageWidth = imageRectangle.Height;
				imageHeight = imageRectangle.Width;

				double scaleX = imageRectangle.Width / imageWidth;
				double scaleY = imageRectangle.Height / imageHeight;

				TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { scaleY, 0, 0, scaleX });
				TokenWriter.WriteText(xObject.InternalStream, "0 0 cm\n");
			}

			double[] bbox = new double[] { 0, 0, imageWidth, imageHeight };

			xObject[PdfNames.BBox] = new PdfCosArray(bbox);
			double[] matrix = GraphicsHelper.GetUnrotationMatrix(bbox, rotation);
			xObject[PdfNames.Matrix] = new PdfCosArray(matrix);

			double lineWidth = this.LineWidth;
			// Indexed by painting mode: 0 writes no operator, 1 fills (f), 2 strokes (S) and 3
			// fills and strokes (B). A usable line color sets the index to 2 and an interior color
			// adds 1. Both colors give 3 (B), the interior color alone gives 1 (f), and neither
			// gives 0, which leaves the path unpainted.
			string[] lineCommandTable = new string[] { "", "f", "S", "B" };
			int lineCommandIndex = 0;

			// The line color counts only with a positive width, so a zero width stops stroking
			// even when /C is set.
			if (this.LineColor != null && lineWidth > 0)
			{
				int colorNumbers = this.LineColor.Encode(doubleBuffer, 0);
				TokenWriter.WriteColor(xObject.InternalStream, doubleBuffer, 0, colorNumbers, true);
				lineCommandIndex = 2;
			}

			if (this.InteriorColor != null)
			{
				int colorNumbers = this.InteriorColor.Encode(doubleBuffer, 0);
				// The false flag marks this as the interior color, while the line color above
				// passed true.
				TokenWriter.WriteColor(xObject.InternalStream, doubleBuffer, 0, colorNumbers, false);
				lineCommandIndex++;
			}

			// No w operator is written unless the width is positive.
			if (lineWidth > 0)
			{
				TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { lineWidth });
				TokenWriter.WriteText(xObject.InternalStream, "w\n");
			}

			PdfCosArray linePoints = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;
			if (linePoints != null)
			{
				// /L must hold exactly four numbers (x1 y1 x2 y2). With any other length nothing
				// is drawn, but the stream is still stored.
				if (linePoints.Length == 4)
				{
					PdfPoint pnt1 = new PdfPoint(linePoints.GetElementAsNumber(0) - imageRectangle.LLX, linePoints.GetElementAsNumber(1) - imageRectangle.LLY);
					PdfPoint pnt2 = new PdfPoint(linePoints.GetElementAsNumber(2) - imageRectangle.LLX, linePoints.GetElementAsNumber(3) - imageRectangle.LLY);

					// Symbols are written before the line. Each call returns the endpoint the line
					// should use, such as the base of a closed arrow rather than its tip.
					PdfPoint newPnt1 = CreateStartSymbol(xObject.InternalStream, pnt1, pnt2);
					PdfPoint newPnt2 = CreateEndSymbol(xObject.InternalStream, pnt1, pnt2);

					TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { newPnt1.X, newPnt1.Y });
					TokenWriter.WriteText(xObject.InternalStream, "m\n");

					TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { newPnt2.X, newPnt2.Y });
					// The paint operator comes after the last l, so it also paints the symbol
					// subpaths written earlier.
					TokenWriter.WriteText(xObject.InternalStream, "l " + lineCommandTable[lineCommandIndex] + "\n");
				}
			}

			xObject.InternalStream = StreamFilters.Deflate(xObject.InternalStream);

			xObject[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = xObject;

			this.AnnotationDictionary[PdfNames.AP] = appearanceDictionary;

			appearance = new PdfAnnotationAppearance(xObject);
		}

		/// <summary>
		/// Dispatches on StartLineSymbol, passing the start point first and the other end as the
		/// direction vertex. With no symbol, the start point is returned unchanged.
		/// </summary>
		private PdfPoint CreateStartSymbol(Stream xObjectStream, PdfPoint pt1, PdfPoint pt2)
		{
			PdfLineEndSymbol lineSymbol = this.StartLineSymbol;
			PdfPoint pt = null;
			switch (lineSymbol)
			{
				case PdfLineEndSymbol.None:
					pt = pt1;
					break;
				case PdfLineEndSymbol.Circle:
					pt = CreateCircleSymbol(xObjectStream, pt1, pt2);
					break;
				case PdfLineEndSymbol.ClosedArrow:
					pt = CreateArrowSymbol(xObjectStream, pt1, pt2, false);
					break;
				case PdfLineEndSymbol.OpenArrow:
					pt = CreateArrowSymbol(xObjectStream, pt1, pt2, true);
					break;
			}
			return pt;
		}

		/// <summary>
		/// Mirrors CreateStartSymbol: the end point goes first and the start point gives the
		/// direction, so each symbol sits at its own end.
		/// </summary>
		private PdfPoint CreateEndSymbol(Stream xObjectStream, PdfPoint pt1, PdfPoint pt2)
		{
			PdfLineEndSymbol lineSymbol = this.EndLineSymbol;
			PdfPoint pt = null;
			switch (lineSymbol)
			{
				case PdfLineEndSymbol.None:
					pt = pt2;
					break;
				case PdfLineEndSymbol.Circle:
					pt = CreateCircleSymbol(xObjectStream, pt2, pt1);
					break;
				case PdfLineEndSymbol.ClosedArrow:
					pt = CreateArrowSymbol(xObjectStream, pt2, pt1, false);
					break;
				case PdfLineEndSymbol.OpenArrow:
					pt = CreateArrowSymbol(xObjectStream, pt2, pt1, true);
					break;
			}
			return pt;
		}

		/// <summary>
		/// Draws an arrowhead whose tip is pt and whose base lies pieceLength toward vertex,
		/// spreading pieceLength/2 to each side. pieceLength is a third of the line length, capped
		/// at five line widths. Example: pt (0,0), vertex (90,0) and width 2 give min(30,10) = 10,
		/// so the path runs (10,-5) to (0,0) to (10,5). A closed arrow adds h and returns the base
		/// centre (10,0) so the line stops there. An open arrow returns pt so the line reaches the
		/// tip. A zero width makes pieceLength 0 and collapses the head to pt.
		/// </summary>
		private PdfPoint CreateArrowSymbol(Stream xObjectStream, PdfPoint pt, PdfPoint vertex, bool open)
		{
			double lineWidth = this.LineWidth;

			double pieceLength = Math.Min(Math.Sqrt((pt.X - vertex.X) * (pt.X - vertex.X) + (pt.Y - vertex.Y) * (pt.Y - vertex.Y)) / 3, lineWidth * 5);

			// The y difference is reversed, so cos gives the unit x step and minus sin gives the
			// unit y step from pt toward vertex.
			double coefficient = Math.Atan2(pt.Y - vertex.Y, vertex.X - pt.X);
			double x2 = pt.X + pieceLength * Math.Cos(coefficient);
			double y2 = pt.Y - pieceLength * Math.Sin(coefficient);
			double x1 = x2 - (pieceLength / 2 * Math.Sin(coefficient));
			double y1 = y2 - (pieceLength / 2 * Math.Cos(coefficient));
			double x3 = x2 + (pieceLength / 2 * Math.Sin(coefficient));
			double y3 = y2 + (pieceLength / 2 * Math.Cos(coefficient));

			TokenWriter.WriteNumbers(xObjectStream, new double[] { x1, y1 });
			TokenWriter.WriteText(xObjectStream, "m ");
			TokenWriter.WriteNumbers(xObjectStream, new double[] { pt.X, pt.Y });
			TokenWriter.WriteText(xObjectStream, "l ");
			TokenWriter.WriteNumbers(xObjectStream, new double[] { x3, y3 });
			TokenWriter.WriteText(xObjectStream, "l ");

			if (!open)
			{
				TokenWriter.WriteText(xObjectStream, "h ");
			}

			if (!open)
			{
				return new PdfPoint(x2, y2);
			}
			return pt;
		}

		/// <summary>
		/// Draws a circle of radius pieceLength centred on pt, with the radius set to min(length/3,
		/// 3 × line width). The circle is built from four cubic Béziers that start at (pt.X + r,
		/// pt.Y) and run counterclockwise. It ends where it began but is not closed with h. Returns
		/// the point on the circle toward vertex, so the line starts at the edge. Example: pt
		/// (0,0), vertex (90,0) and width 2 give r = 6 and return (6,0).
		/// </summary>
		private PdfPoint CreateCircleSymbol(Stream xObjectStream, PdfPoint pt, PdfPoint vertex)
		{
			double lineWidth = this.LineWidth;

			double pieceLength = Math.Min(Math.Sqrt((pt.X - vertex.X) * (pt.X - vertex.X) + (pt.Y - vertex.Y) * (pt.Y - vertex.Y)) / 3, lineWidth * 3);

			double coefficient = Math.Atan2(pt.Y - vertex.Y, vertex.X - pt.X);
			double x2 = pt.X + pieceLength * Math.Cos(coefficient);
			double y2 = pt.Y - pieceLength * Math.Sin(coefficient);

			// The standard control-point ratio for approximating a quarter circle with one cubic
			// Bézier.
			double kappa = 0.552299976348877;

			TokenWriter.WriteNumbers(xObjectStream, new double[] { pt.X + pieceLength, pt.Y });
			TokenWriter.WriteText(xObjectStream, "m\n");

			TokenWriter.WriteNumbers(xObjectStream, new double[] { pt.X + pieceLength, pt.Y + pieceLength * kappa, pt.X + pieceLength * kappa, pt.Y + pieceLength, pt.X, pt.Y + pieceLength });
			TokenWriter.WriteText(xObjectStream, "c\n");

			TokenWriter.WriteNumbers(xObjectStream, new double[] { pt.X - pieceLength * kappa, pt.Y + pieceLength, pt.X - pieceLength, pt.Y + pieceLength * kappa, pt.X - pieceLength, pt.Y });
			TokenWriter.WriteText(xObjectStream, "c\n");

			TokenWriter.WriteNumbers(xObjectStream, new double[] { pt.X - pieceLength, pt.Y - pieceLength * kappa, pt.X - pieceLength * kappa, pt.Y - pieceLength, pt.X, pt.Y - pieceLength });
			TokenWriter.WriteText(xObjectStream, "c\n");

			TokenWriter.WriteNumbers(xObjectStream, new double[] { pt.X + pieceLength * kappa, pt.Y - pieceLength, pt.X + pieceLength, pt.Y - pieceLength * kappa, pt.X + pieceLength, pt.Y });
			TokenWriter.WriteText(xObjectStream, "c\n");

			return new PdfPoint(x2, y2);
		}
	}
}
