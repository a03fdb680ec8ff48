/*
 * Reads an ink annotation's color and stroke width from its dictionary and builds its normal
 * appearance as a compressed form XObject that strokes each path in the /InkList array.
 * GrowRectangleToInk can replace /Rect so every ink point fits inside it. CreateAppearance
 * positions the paths and sizes the bounding box from Rectangle, Rotation, Opacity, InkColor and
 * InkWidth as they are when it runs. It stores the result under /AP /N and also keeps it in the
 * inherited appearance field.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents ink annotation - a freehand “scribble” composed of one or more disjoint paths.
	/// </summary>
	public class PdfInkAnnotation : PdfMarkupAnnotation
	{
		internal PdfInkAnnotation(PdfCosDictionary pCosDictionary)
			: base(pCosDictionary)
		{
			annotationType = PdfAnnotationType.Ink;
		}

		/// <summary>
		/// Gets current color of the ink annotation. If the ink color is not set, returns null.
		/// </summary>
		public PdfColor InkColor
		{
			// Decodes /C by its number count: 1 gives gray, 3 gives RGB and 4 gives CMYK. A
			// missing entry, or any other count such as 0, 2 or 5, yields null.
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
							// Each RGB component is scaled to 0–255 and rounded by adding 0.5
							// before the byte cast, e.g. 0.5 becomes 128.0, then 128.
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
		public double InkWidth
		{
			get
			{
				// The width stays 1 when there is no /BS dictionary, and also when /BS lacks /W,
				// through the default passed to GetKeyValueAsDouble.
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
		/// Computes the bounding box of every point across all ink paths. If either corner of that
		/// box lies outside the current Rect, /Rect is replaced by the box padded by 25 units on
		/// each side. The new Rect is the padded ink box alone, not its union with the old one.
		/// Example: points (100,200) and (300,50) give min (100,50) and max (300,200), so /Rect
		/// becomes [75 25 325 225].
		/// </summary>
		internal void GrowRectangleToInk()
		{
			// Any real coordinate replaces these sentinels; inLinePresent keeps them out of /Rect
			// when no point was read.
			double minX = 999999;
			double minY = 999999;
			double maxX = -999999;
			double maxY = -999999;

			bool inLinePresent = false;

			PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;

			if (inkList != null && inkList.Length > 0)
			{
				for (int i = 0; i < inkList.Length; i++)
				{
					PdfCosArray inkXY = inkList[i] as PdfCosArray;
					if (inkXY != null)
					{
						// Each path is a flat x,y list, so points are taken in pairs.
						for (int j = 0; j < inkXY.Length; j += 2)
						{
							double x = inkXY.GetElementAsNumber(j);
							double y = inkXY.GetElementAsNumber(j + 1);

							if (x < minX)
							{
								minX = x;
							}
							if (x > maxX)
							{
								maxX = x;
							}

							if (y < minY)
							{
								minY = y;
							}
							if (y > maxY)
							{
								maxY = y;
							}
							inLinePresent = true;
						}
					}
				}
			}

			PdfStandardRectangle rectangle = this.Rectangle;

			// Only the two corners are tested, which is enough for axis-aligned boxes: if both lie
			// inside, the whole ink box does and Rect is left as is.
			if (inLinePresent && (!rectangle.IsPointInRectangle(minX, minY) || !rectangle.IsPointInRectangle(maxX, maxY)))
			{
				this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minX - 25, minY - 25, maxX + 25, maxY + 25 });
			}
		}

		/// <summary>
		/// Creates an apearance for the ink annotation based on the ink color and ink width.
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

			// An opacity in [0,1) adds a graphics state named /Opacity with both stroke (CA) and
			// fill (ca) alpha, and the stream starts by selecting it.
			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer alphaDictionary = new PdfCosDictionaryContainer();
				alphaDictionary[PdfNames.Type] = PdfNames.ExtGState;
				alphaDictionary[PdfNames.CA] = new PdfCosNumber(Opacity);
				alphaDictionary[PdfNames.ca] = new PdfCosNumber(Opacity);
				PdfCosDictionary extGState = new PdfCosDictionary();
				extGState["/Opacity"] = alphaDictionary;
				resources[PdfNames.ExtGState] = extGState;
				content = "/Opacity gs\n";
			}

			xObject[PdfNames.Resources] = resources;
			xObject.InternalStream = new PdfBlockStream();

			TokenWriter.WriteText(xObject.InternalStream, content);

			PdfStandardRectangle imageRectangle = this.Rectangle;
			double imageWidth = imageRectangle.Width;
			double imageHeight = imageRectangle.Height;

			int rotation = this.Rotation;
			// For quarter-turn rotations the BBox width and height are swapped and a scaling cm is
			// written first. Example: a 200×100 Rect gives a 100×200 BBox with scaleX 2 and scaleY
			// 0.5, so the stream gets "0.5 0 0 2 0 0 cm".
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

			double lineWidth = this.InkWidth;
			// With no color, or a width of zero or less, no path is drawn. The appearance is still
			// built and stored, holding only the optional opacity and scaling prefix.
			if (this.InkColor != null && lineWidth > 0)
			{
				int colorNumbers = this.InkColor.Encode(doubleBuffer, 0);
				TokenWriter.WriteColor(xObject.InternalStream, doubleBuffer, 0, colorNumbers, true);

				TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { lineWidth });
				TokenWriter.WriteText(xObject.InternalStream, "w\n");
				// Round line join (1 j) and round line cap (1 J).
				TokenWriter.WriteText(xObject.InternalStream, "1 j 1 J\n");

				PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
				if (inkList != null)
				{
					for (int i = 0; i < inkList.Length; i++)
					{
						PdfCosArray inkXY = inkList[i] as PdfCosArray;
						if (inkXY != null)
						{
							if (inkXY.Length > 0)
							{
								double[] xyBuff = inkXY.ToDoubleArray();

								if (xyBuff.Length > 1)
								{
									// Points are shifted by the Rect's lower-left corner so they
									// are relative to the form's origin at BBox 0,0.
									double X = xyBuff[0] - imageRectangle.LLX;
									double Y = xyBuff[1] - imageRectangle.LLY;

									TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { X, Y });
									TokenWriter.WriteText(xObject.InternalStream, "m\n");
								}

								for (int j = 2; j < xyBuff.Length; j += 2)
								{
									double X = xyBuff[j] - imageRectangle.LLX;
									double Y = xyBuff[j + 1] - imageRectangle.LLY;

									TokenWriter.WriteNumbers(xObject.InternalStream, new double[] { X, Y });
									TokenWriter.WriteText(xObject.InternalStream, "l\n");
								}
								// A path is stroked only when it has at least two points; a lone
								// point gets its m but no S of its own.
								if (xyBuff.Length > 3)
								{
									TokenWriter.WriteText(xObject.InternalStream, "S\n");
								}
							}
						}
					}
				}

			}

			// Compression comes after all content is written; /Filter tells readers to inflate the
			// stream.
			xObject.InternalStream = StreamFilters.Deflate(xObject.InternalStream);

			xObject[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = xObject;

			this.AnnotationDictionary[PdfNames.AP] = appearanceDictionary;

			appearance = new PdfAnnotationAppearance(xObject);
		}
	}
}
