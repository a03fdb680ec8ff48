using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>Provides methods for drawing at the specified locations and dimensions on a PDF surface.</summary>
	public class PdfGraphics
	{
		protected int mcidCount;
		protected PdfContentStreamContainer graphicsContainer;
		private PdfCosStream graphicsContentStream;
		protected Stack<PdfGraphicsState> graphicsState;

		/// <summary>Initializes a new instance of the PdfGraphics class.</summary>
		/// <param name="container">PDF MODEL element that stores the PDF graphics.</param>
		internal PdfGraphics(PdfContentStreamContainer container)
		{
			graphicsContainer = container;
			graphicsState = new Stack<PdfGraphicsState>();
			PdfGraphicsState state = new PdfGraphicsState();
			// The sentinel values for dash phase, dash pattern, line cap and line join match no
			// real setting, so the first pen applied is treated as a change and its state gets
			// written to the stream.
			state.DashPhase = 99999999;
			state.DashPattern = new double[] { };
			state.LineCap = (PdfLineCap)99999;
			state.LineJoin = (PdfLineJoin)99999;
			// Marked-content identifiers are numbered from zero per graphics instance;
			// BeginStructureElement takes the next one and then advances it.
			this.mcidCount = 0;
			// The stack always holds at least this base state; RestoreGraphicsState refuses to pop
			// it.
			graphicsState.Push(state);
			graphicsContentStream = new PdfCosStream();
			graphicsContentStream.InternalStream = new PdfBlockStream();
			graphicsContentStream.Buffered = true;
		}
		internal Mivoza.Pdf.Core.Cos.PdfCosStream ContentStream
		{
			get
			{
				return graphicsContentStream;
			}
			set
			{
				graphicsContentStream = value;
			}
		}

		/// <summary>Gets the current state of the graphics context.</summary>
		internal PdfGraphicsState CurrentState
		{
			get
			{
				return this.graphicsState.Peek();
			}
		}

		/// <summary>
		/// Empties the content stream, drops any compression filter and replaces the state stack
		/// with one fresh default state. Unlike the constructor, that state gets no sentinel
		/// values, so attributes that match the defaults are not rewritten after a reset.
		/// </summary>
		internal virtual void Reset()
		{
			// The filter entry is cleared because the emptied stream holds uncompressed data again
			// after CompressAndClose.
			graphicsContentStream[PdfNames.Filter] = null;
			if (graphicsContentStream.InternalStream != null)
			{
				graphicsContentStream.InternalStream.SetLength(0);
			}
			else
			{
				graphicsContentStream.InternalStream = new PdfBlockStream();
			}
			// Any saved states are discarded, so save/restore pairs must not span this call.
			this.graphicsState.Clear();
			this.graphicsState.Push(new PdfGraphicsState());
		}

		/// <summary>Draws a line connecting two coordinates.</summary>
		/// <param name="pen">PdfPen object that determines the line type and color of the line.</param>
		/// <param name="x1">X-coordinate of starting point of the line.</param>
		/// <param name="y1">Y-coordinate of starting point of the line.</param>
		/// <param name="x2">X-coordinate of ending point of the line.</param>
		/// <param name="y2">Y-coordinate of ending point of the line.</param>
		public void DrawLine(Mivoza.Pdf.Graphics.PdfPen pen, double x1, double y1, double x2, double y2)
		{
			// A null pen draws nothing and is not an error.
			if (pen != null)
			{
				// The current state writes only the pen attributes that differ from what it last
				// wrote, so the order of these calls affects what appears in the stream.
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);

				Mivoza.Pdf.NetStandard.GraphicsHelper.DrawLine(this.graphicsContentStream.InternalStream, x1, y1, x2, y2);
				Mivoza.Pdf.NetStandard.GraphicsHelper.StrokePath(this.graphicsContentStream.InternalStream);
			}
		}

		/// <summary>Draws a rectangle specified by a pen and dimensions.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the rectangle.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the rectangle to draw.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the rectangle to draw.</param>
		/// <param name="width">Width of the rectangle to draw.</param>
		/// <param name="height">Height of the rectangle to draw.</param>
		public void DrawRectangle(Mivoza.Pdf.Graphics.PdfPen pen, double x, double y, double width, double height)
		{
			DrawRectangle(pen, null, x, y, width, height, 0);
		}

		/// <summary>Draws a rectangle specified by a brush and dimensions.</summary>
		/// <param name="brush">PdfBrush object that determines the color of the rectangle.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">Width of the rectangle to fill.</param>
		/// <param name="height">Height of the rectangle to fill.</param>
		public void DrawRectangle(Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height)
		{
			DrawRectangle(null, brush, x, y, width, height, 0);
		}

		/// <summary>Draws a rectangle specified by a pen, a brush and dimensions.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the rectangle.</param>
		/// <param name="brush">PdfBrush object that determines the color of the rectangle.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">Width of the rectangle to fill.</param>
		/// <param name="height">Height of the rectangle to fill.</param>
		public void DrawRectangle(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height)
		{
			DrawRectangle(pen, brush, x, y, width, height, 0);
		}

		/// <summary>Draws a rectangle specified by a pen, a brush and dimensions.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the rectangle.</param>
		/// <param name="brush">PdfBrush object that determines the color of the rectangle.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">Width of the rectangle to fill.</param>
		/// <param name="height">Height of the rectangle to fill.</param>
		/// <param name="rotation">Rotation angle of the shape in degrees.</param>
		public void DrawRectangle(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
			// With neither a pen nor a brush the call writes nothing.
			if (pen != null || brush != null)
			{
				// Both set-up calls receive the possibly null pen or brush; each must accept null,
				// because only one of them may be given.
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);
				this.CurrentState.WriteBrushSettings(this.graphicsContentStream.InternalStream, brush, this.graphicsContainer);
				Mivoza.Pdf.NetStandard.GraphicsHelper.DrawRectangle(this.graphicsContentStream.InternalStream, x, y, width, height, rotation);

				// The paint operator after the shape follows which tools were given: stroke and
				// fill when both are present, stroke only with a pen, fill only with a brush.
				if (pen != null && brush != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.FillAndStrokePath(this.graphicsContentStream.InternalStream);
				}
				else if (pen != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.StrokePath(this.graphicsContentStream.InternalStream);
				}
				else
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.FillPath(this.graphicsContentStream.InternalStream);
				}
			}
		}

		/// <summary>Draws a rectangle with rounded corners specified by a pen, a brush and dimensions.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the rectangle with rounded corners.</param>
		/// <param name="brush">PdfBrush object that determines the color of the rectangle with rounded corners.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the rectangle with rounded corners to fill.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the rectangle with rounded corners to fill.</param>
		/// <param name="width">Width of the rectangle with rounded corners to fill.</param>
		/// <param name="height">Height of the rectangle with rounded corners to fill.</param>
		/// <param name="ellipseWidth">Width of ellipse for drawing circular arc rounded corners.</param>
		/// <param name="ellipseHeight">Height of ellipse for drawing circular arc rounded corners.</param>
		public void DrawRoundRectangle(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			DrawRoundRectangle(pen, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0);
		}

		/// <summary>Draws a rectangle with rounded corners specified by a pen, a brush and dimensions.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the rectangle with rounded corners.</param>
		/// <param name="brush">PdfBrush object that determines the color of the rectangle with rounded corners.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the rectangle with rounded corners to fill.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the rectangle with rounded corners to fill.</param>
		/// <param name="width">Width of the rectangle with rounded corners to fill.</param>
		/// <param name="height">Height of the rectangle with rounded corners to fill.</param>
		/// <param name="ellipseWidth">Width of ellipse for drawing circular arc rounded corners.</param>
		/// <param name="ellipseHeight">Height of ellipse for drawing circular arc rounded corners.</param>
		/// <param name="rotation">Rotation angle of the shape in degrees.</param>
		public void DrawRoundRectangle(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
		{
			if (pen != null || brush != null)
			{
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);
				this.CurrentState.WriteBrushSettings(this.graphicsContentStream.InternalStream, brush, this.graphicsContainer);

				Mivoza.Pdf.NetStandard.GraphicsHelper.DrawRoundedRectangle(this.graphicsContentStream.InternalStream, x, y, width, height, ellipseWidth, ellipseHeight, rotation);

				if (pen != null && brush != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.FillAndStrokePath(this.graphicsContentStream.InternalStream);
				}
				else if (pen != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.StrokePath(this.graphicsContentStream.InternalStream);
				}
				else
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.FillPath(this.graphicsContentStream.InternalStream);
				}
			}
		}

		/// <summary>Draws a PDF path specified by a pen and a brush.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the path.</param>
		/// <param name="brush">PdfBrush object that determines the color of the path.</param>
		/// <param name="path">PdfPath object representing the path to draw.</param>
		public void DrawPath(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, Mivoza.Pdf.Graphics.PdfPath path)
		{
			DrawPath(pen, brush, path, PdfFillMode.NonZeroWinding);
		}

		/// <summary>Draws a PDF path specified by a pen and a brush.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the path.</param>
		/// <param name="brush">PdfBrush object that determines the color of the path.</param>
		/// <param name="path">PdfPath object representing the path to draw.</param>
		/// <param name="fillMode">
		/// Specifies how the interior of the path is determined.In PDF, there are two ways for determining the interior of a path: the nonzero winding number rule and the even-odd rule.
		/// </param>
		public void DrawPath(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, Mivoza.Pdf.Graphics.PdfPath path, PdfFillMode fillMode)
		{
			// The path is checked before pen and brush, so a null path throws even when nothing
			// would be drawn.
			if (path == null)
			{
				throw new ArgumentNullException("path", "path cannot be null.");
			}

			if (pen != null || brush != null)
			{
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);
				this.CurrentState.WriteBrushSettings(this.graphicsContentStream.InternalStream, brush, this.graphicsContainer);
				path.Operators.WriteTo(this.graphicsContentStream.InternalStream);

				if (pen != null && brush != null)
				{
					// The even-odd setting only changes the operators that fill; a pen-only path
					// is stroked the same way under either rule.
					if (fillMode == PdfFillMode.NonZeroWinding)
					{
						Mivoza.Pdf.NetStandard.GraphicsHelper.FillAndStrokePath(this.graphicsContentStream.InternalStream);
					}
					else
					{
						Mivoza.Pdf.NetStandard.GraphicsHelper.FillAndStrokePathEvenOdd(this.graphicsContentStream.InternalStream);
					}
				}
				else if (pen != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.StrokePath(this.graphicsContentStream.InternalStream);
				}
				else
				{
					if (fillMode == PdfFillMode.NonZeroWinding)
					{
						Mivoza.Pdf.NetStandard.GraphicsHelper.FillPath(this.graphicsContentStream.InternalStream);
					}
					else
					{
						Mivoza.Pdf.NetStandard.GraphicsHelper.FillPathEvenOdd(this.graphicsContentStream.InternalStream);
					}
				}
			}
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle and pen.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the ellipse.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="width">Width of the bounding rectangle.</param>
		/// <param name="height">Height of the bounding rectangle.</param>
		public void DrawEllipse(Mivoza.Pdf.Graphics.PdfPen pen, double x, double y, double width, double height)
		{
			DrawEllipse(pen, null, x, y, width, height, 0);
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle and brush.</summary>
		/// <param name="brush">PdfBrush object that determines the color of the ellipse.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="width">Width of the bounding rectangle.</param>
		/// <param name="height">Height of the bounding rectangle.</param>
		public void DrawEllipse(Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height)
		{
			DrawEllipse(null, brush, x, y, width, height, 0);
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle and a pen with a brush.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the ellipse.</param>
		/// <param name="brush">PdfBrush object that determines the color of the ellipse.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="width">Width of the bounding rectangle.</param>
		/// <param name="height">Height of the bounding rectangle.</param>
		public void DrawEllipse(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height)
		{
			DrawEllipse(pen, brush, x, y, width, height, 0);
		}

		/// <summary>Draws an ellipse specified by a bounding rectangle and a pen with a brush.</summary>
		/// <param name="pen">PdfPen object that determines the color, width, and style of the ellipse.</param>
		/// <param name="brush">PdfBrush object that determines the color of the ellipse.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the bounding rectangle.</param>
		/// <param name="width">Width of the bounding rectangle.</param>
		/// <param name="height">Height of the bounding rectangle.</param>
		/// <param name="rotation">Rotation angle of the shape in degrees.</param>
		public void DrawEllipse(Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double width, double height, double rotation)
		{
			if (pen != null || brush != null)
			{
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);
				this.CurrentState.WriteBrushSettings(this.graphicsContentStream.InternalStream, brush, this.graphicsContainer);

				Mivoza.Pdf.NetStandard.GraphicsHelper.DrawEllipse(this.graphicsContentStream.InternalStream, x, y, width, height, rotation);

				if (pen != null && brush != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.FillAndStrokePath(this.graphicsContentStream.InternalStream);
				}
				else if (pen != null)
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.StrokePath(this.graphicsContentStream.InternalStream);
				}
				else
				{
					Mivoza.Pdf.NetStandard.GraphicsHelper.FillPath(this.graphicsContentStream.InternalStream);
				}
			}
		}

		/// <summary>Draws the specified image using its original physical size at the specified location.</summary>
		/// <param name="image">PdfImage object to draw.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn image.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn image.</param>
		/// <param name="width">Width of the drawn image. Setting negative value shrinks image to fit bounding box.</param>
		/// <param name="height">Height of the drawn image. Setting negative value shrinks image to fit bounding box.</param>
		public PdfSize DrawImage(Mivoza.Pdf.Graphics.PdfImage image, double x, double y, double width, double height)
		{
			return DrawImage(image, x, y, width, height, 0);
		}

		/// <summary>Draws the specified image using its original physical size at the specified location.</summary>
		/// <param name="image">PdfImage object to draw.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn image.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn image.</param>
		/// <param name="width">Width of the drawn image. Setting negative value shrinks image to fit bounding box.</param>
		/// <param name="height">Height of the drawn image. Setting negative value shrinks image to fit bounding box.</param>
		/// <param name="rotation">Rotation angle of the shape in degrees.</param>
		public PdfSize DrawImage(Mivoza.Pdf.Graphics.PdfImage image, double x, double y, double width, double height, double rotation)
		{
			return DrawImage(image, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
		}

		/// <summary>Draws the specified image using its original physical size at the specified location.</summary>
		/// <param name="image">PdfImage object to draw.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn image.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn image.</param>
		/// <param name="width">Width of the drawn image. Setting negative value shrinks image to fit bounding box.</param>
		/// <param name="height">Height of the drawn image. Setting negative value shrinks image to fit bounding box.</param>
		/// <param name="rotation">Rotation angle of the shape in degrees.</param>
		/// <param name="flipDirection">Specifies the direction in which to flip.</param>
		public PdfSize DrawImage(Mivoza.Pdf.Graphics.PdfImage image, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image", "image cannot be null");
			}

			// One zero side is allowed, because it is derived from the other using the aspect
			// ratio; both zero leaves nothing to scale from.
			if (width == 0 && height == 0)
			{
				throw new ArgumentOutOfRangeException("Image width and image height cannot be both zero");
			}

			PdfSize dSize = new PdfSize(width, height);
			double fixedHeight;
			double fixedWidth;
			double scaleFactor;
			//get ratio of components
			scaleFactor = image.LogicalWidth / (double)image.LogicalHeight;
			//FIX WIDTH OR HEIGHT ACCORDINGLY

			//MODE:SHRINK
			if (width < 0 && height < 0)
			{
				width = Math.Abs(width);
				height = Math.Abs(height);

				dSize.Width = width;
				dSize.Height = height;
				fixedHeight = width / scaleFactor;
				if (fixedHeight > height)
				{
					fixedWidth = height * scaleFactor;
					width = fixedWidth;

					dSize.Width = width;
				}
				else
				{
					height = fixedHeight;

					dSize.Height = height;
				}
			}
			//MODE:FIX TO ONE OF YOUR CHOICE
			else
			{
				//IF HEIGHT IS ZERO SET Y SIDE
				if (height <= 0)
				{
					height = width / scaleFactor;

					dSize.Height = height;
				}
				else if (width <= 0)
				{
					width = height * scaleFactor;

					dSize.Width = width;
				}
			}


			// Creates or cleans up logical structure element if supplied.
			bool elementBegined = false;
			if (image.StructureElement != null)
			{
				// A structure element that already has children is not opened again, so the image
				// is not tagged as another part of it.
				if (image.StructureElement.Children == null)
				{
					BeginStructureElement(image.StructureElement);
					elementBegined = true;
				}
			}



			// Only top-left oriented images go straight to the stream. Any other orientation is
			// wrapped in a form XObject so the form drawing can apply the flip and rotation.
			if (image.Orientation == PdfImageOrientation.TopLeft)
			{
				string resourceName = this.graphicsContainer.GetXObjectResourceName(image.CosImage);
				int verticalFlipFactor = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
				int horizontalFlipFactor = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;
				// For a direct image the scale arguments are the drawn width and height
				// themselves, unlike forms, which pass the ratio of drawn size to form size.
				Mivoza.Pdf.NetStandard.GraphicsHelper.DrawXObject(this.graphicsContentStream.InternalStream, resourceName, x, y, width, height, rotation, width, height, verticalFlipFactor, horizontalFlipFactor);
			}
			else
			{
				PdfFormXObject formXObject = new PdfFormXObject(image);
				//draw form object
				DrawFormXObject(formXObject, x, y, width, height, rotation, flipDirection);
			}

			// Close logical structure element.
			if (elementBegined)
			{
				EndStructureElement();
			}

			return dSize;
		}

		/// <summary>Draws the specified text string at the specified location with the specified font and brush.</summary>
		/// <param name="s">String to draw.</param>
		/// <param name="font">PdfFont object that defines the text format of the string.</param>
		/// <param name="brush">PdfBrush object that determines the color and texture of the drawn text.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn text. Pdf document Y coordinates grow to the top, text is therefore drawn upwards.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn text.</param>
		public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y)
		{
			DrawString(s, font, brush, x, y, null);
		}

		/// <summary>Draws the specified text string at the specified location with the specified font and brush.</summary>
		/// <param name="s">String to draw.</param>
		/// <param name="font">PdfFont object that defines the text format of the string.</param>
		/// <param name="brush">PdfBrush object that determines the color and texture of the drawn text.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn text. Pdf document Y coordinates grow to the top, text is therefore drawn upwards.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn text.</param>
		/// <param name="structureElement">PdfStructureElement object represents the text logical structure element to be applied.</param>
		public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y, Mivoza.Pdf.LogicalStructure.PdfStructureElement structureElement)
		{
			PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions(font, null, brush);
			PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
			stringLayoutOptions.X = x;
			stringLayoutOptions.Y = y;
			DrawString(s, stringAppearanceOptions, stringLayoutOptions, structureElement);
		}

		/// <summary>Draws the specified text string at the specified location with specified string appearance options and string layout options.</summary>
		/// <param name="s">String to draw.</param>
		/// <param name="stringAppearanceOptions">PdfStringAppearanceOptions class to use for text appearance.</param>
		/// <param name="stringLayoutOptions">PdfStringLayoutOptions class to use for text layout.</param>
		public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions)
		{
			DrawString(s, stringAppearanceOptions, stringLayoutOptions, null);
		}

		/// <summary>Draws the specified text string at the specified location with specified string appearance options and string layout options.</summary>
		/// <param name="s">String to draw.</param>
		/// <param name="stringAppearanceOptions">PdfStringAppearanceOptions class to use for text appearance.</param>
		/// <param name="stringLayoutOptions">PdfStringLayoutOptions class to use for text layout.</param>
		/// <param name="structureElement">PdfStructureElement object represents the text logical structure element to be applied.</param>
		public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions, Mivoza.Pdf.LogicalStructure.PdfStructureElement structureElement)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}

			if (stringAppearanceOptions == null)
			{
				throw new ArgumentNullException("stringAppearanceOptions");
			}

			if (stringLayoutOptions == null)
			{
				throw new ArgumentNullException("stringlayoutOptions");
			}

			// A layout width of zero or less selects single-line drawing at a point; a positive
			// width turns on wrapping and alignment within that width.
			if (stringLayoutOptions.Width <= 0)		//if want shortcut
			{
				this.DrawStringAtPoint(s, stringAppearanceOptions.Font, stringAppearanceOptions.Pen, stringAppearanceOptions.Brush, stringLayoutOptions.X, stringLayoutOptions.Y, stringLayoutOptions.Rotation, stringLayoutOptions.HorizontalAlign, stringLayoutOptions.VerticalAlign, structureElement);
				return;

			}
			this.DrawStringInWidth(s, stringAppearanceOptions, stringLayoutOptions, structureElement);
		}

		private void DrawStringAtPoint(string s, Mivoza.Pdf.Graphics.PdfFont font, Mivoza.Pdf.Graphics.PdfPen pen, Mivoza.Pdf.Graphics.PdfBrush brush, double x, double y, double rotation, Mivoza.Pdf.Graphics.PdfStringHorizontalAlign horizontalAlign, Mivoza.Pdf.Graphics.PdfStringVerticalAlign verticalAlign, Mivoza.Pdf.LogicalStructure.PdfStructureElement structureElement)
		{
			// An empty string or a null font returns silently without writing anything.
			if (font == null || s == null || s == "")
			{
				return;
			}

			if (pen != null || brush != null)
			{
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);
				this.CurrentState.WriteBrushSettings(this.graphicsContentStream.InternalStream, brush, this.graphicsContainer);
			}

			string fontName = this.graphicsContainer.GetFontResourceName(font);		//Maps a font to its associated name in the resource dictionary for the current page.
			PdfTrueTypeFont ttFont = font as PdfTrueTypeFont;

			if (ttFont != null)
			{
				NullCosObject fontContext;
				if (font.FontDictionary[Mivoza.Pdf.NetStandard.InternalNames.TrueTypeParser] is NullCosObject)
				{
					fontContext = font.FontDictionary[Mivoza.Pdf.NetStandard.InternalNames.TrueTypeParser] as NullCosObject;
					if (fontContext != null)
					{
						ttFont.FontProgram = fontContext.WrappedObject as TrueTypeFontProgram;
					}
				}
				// The TrueType font is given the text, which must happen before the text is
				// encoded below.
				ttFont.RecordUsedGlyphs(s);
			}

			int renderMode = (int)font.TextRenderingMode;
			// A rendering mode of -1 means it is chosen from which of pen and brush are present.
			if (renderMode == -1)
			{
				renderMode = TextLayout.GetTextRenderingMode(pen, brush);
			}

			byte[] data = font.EncodeString(s, font.AllocateTextFile);

			// Moves x and y according to the alignment, so the decorations below start from the
			// aligned position.
			TextLayout.AlignTextPosition(s, font, horizontalAlign, verticalAlign, ref x, ref y, rotation);

			if (structureElement != null)
			{
				this.BeginStructureElement(structureElement);
			}

			Mivoza.Pdf.NetStandard.GraphicsHelper.DrawText(this.graphicsContentStream.InternalStream, data, fontName, font.Size, renderMode, x, y, rotation);

			if (structureElement != null)
			{
				this.EndStructureElement();
			}

			if (font.Underline || font.Strikethrough)
			{
				// Underline and strikethrough are tagged as artifacts, not as part of the text's
				// structure element, so assistive tools skip them.
				if (structureElement != null)
				{
					this.BeginArtifactMarkedContent();
				}

				double hightCapitalI = font.GetTextWidth("i");
				double widthM = font.GetTextWidth("m");
				double lineWidth;

				// Decoration thickness is a fraction of the measured width of "i": a tenth when
				// "i" and "m" have the same width, as in fixed-pitch fonts, and a third otherwise.
				// Example: an "i" width of 3 gives a thickness of 1.
				if (hightCapitalI == widthM)
				{
					lineWidth = hightCapitalI / 10;
				}
				else
				{
					lineWidth = hightCapitalI / 3;
				}

				// The brush color is used when a brush is set, otherwise the pen color. This path
				// uses 0.75 of the thickness, while the wrapped path uses the full value.
				PdfPen tempPen = new PdfPen(brush != null ? brush.Color : pen.Color, lineWidth * 0.75);

				if (font.Underline)
				{
					double x1 = x;
					double y1 = y + lineWidth;
					double x2 = x1 + font.GetTextWidth(s);
					double y2 = y + lineWidth;
					// Each end point is turned about the text origin by the text rotation, so the
					// line follows rotated text.
					Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
					Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(x, y, x2, y2, rotation, out x2, out y2);
					this.DrawLine(tempPen, x1, y1, x2, y2);
				}

				if (font.Strikethrough)
				{
					double x1 = x;
					double x2 = x1 + font.GetTextWidth(s);
					double y1 = y;
					double y2 = y;
					// A zero strikethrough offset means the position is derived from the font:
					// half of CapHeight plus the line thickness below the baseline position.
					if (font.StrikethroughOffset == 0)
					{
						y1 = y1 - font.CapHeight / 2 + lineWidth;
						y2 = y2 - font.CapHeight / 2 + lineWidth;
					}
					else
					{
						y1 = y1 - font.StrikethroughOffset;
						y2 = y2 - font.StrikethroughOffset;
					}
					Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(x, y, x1, y1, rotation, out x1, out y1);
					Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(x, y, x2, y2, rotation, out x2, out y2);
					this.DrawLine(tempPen, x1, y1, x2, y2);
				}

				if (structureElement != null)
				{
					this.EndMarkedContent();
				}
			}
		}

		private void DrawStringInWidth(string s, PdfStringAppearanceOptions stringAppearanceOptions, PdfStringLayoutOptions stringLayoutOptions, Mivoza.Pdf.LogicalStructure.PdfStructureElement structureElement)
		{
			PdfFont font = stringAppearanceOptions.Font;
			PdfPen pen = stringAppearanceOptions.Pen;
			PdfBrush brush = stringAppearanceOptions.Brush;

			// Colors are applied only when a pen or brush actually has a color, a stricter test
			// than in single-line drawing.
			if ((pen != null && pen.Color != null) || (brush != null && brush.Color != null))
			{
				this.CurrentState.WritePenSettings(this.graphicsContentStream.InternalStream, pen, this.graphicsContainer);
				this.CurrentState.WriteBrushSettings(this.graphicsContentStream.InternalStream, brush, this.graphicsContainer);
			}

			string fontName = this.graphicsContainer.GetFontResourceName(font);
			PdfTrueTypeFont ttFont = font as PdfTrueTypeFont;

			if (ttFont != null)
			{
				NullCosObject tempMaterials;
				if (font.FontDictionary[Mivoza.Pdf.NetStandard.InternalNames.TrueTypeParser] is Mivoza.Pdf.NetStandard.NullCosObject)
				{
					tempMaterials = font.FontDictionary[Mivoza.Pdf.NetStandard.InternalNames.TrueTypeParser] as Mivoza.Pdf.NetStandard.NullCosObject;
					if (tempMaterials != null)
					{
						ttFont.FontProgram = tempMaterials.WrappedObject as TrueTypeFontProgram;
					}
				}
				ttFont.RecordUsedGlyphs(s);
			}

			int renderMode = (int)font.TextRenderingMode;
			if (renderMode == -1)
			{
				renderMode = TextLayout.GetTextRenderingMode(pen, brush);
			}

			// Splits the text into lines that fit the layout width, then applies further layout
			// that returns the line height used for the first baseline.
			List<string> lines = TextLayout.BreakTextIntoLines(s, font, stringLayoutOptions);
			double lineHeight = 0;
			lines = TextLayout.FitLinesVertically(lines, stringAppearanceOptions, stringLayoutOptions, out lineHeight);

			if (lines.Count > 0)
			{
				double originX = stringLayoutOptions.X;
				double originY = stringLayoutOptions.Y;

				List<double> textDecorationSegments = new List<double>();
				double vectorX = stringLayoutOptions.X;
				double vectorY = stringLayoutOptions.Y;
				// Moves the start point down by one line height, taking rotation into account, so
				// the first baseline sits inside the layout box.
				TextLayout.OffsetTextPosition(ref vectorX, ref vectorY, 0, lineHeight, stringLayoutOptions.Rotation);

				if (structureElement != null)
				{
					this.BeginStructureElement(structureElement);
				}
				double previousAxesX = 0;
				double previousAxesY = 0;
				double accumulatedVectorY = lineHeight;
				// The whole block is written as one text object; each line after this is placed by
				// a move relative to the previous line.
				Mivoza.Pdf.NetStandard.GraphicsHelper.BeginText(this.graphicsContentStream.InternalStream, renderMode, vectorX, vectorY, stringLayoutOptions.Rotation);
				Mivoza.Pdf.NetStandard.GraphicsHelper.SetFont(this.graphicsContentStream.InternalStream, fontName, stringAppearanceOptions.Font.Size);

				//for each line print it and calculate x position
				for (int i = 0; i < lines.Count; i++)
				{
					// A line ending in a line break is a paragraph end and is not justified; its
					// break characters and trailing spaces are left out of the measurement and the
					// output.
					bool isLineFeed = lines[i].EndsWith("\r") || lines[i].EndsWith("\n");
					string tempLine = lines[i].TrimEnd('\r', '\n', ' ');

					//set x position
					double vectorAxisX = 0;

					double lineWidth = stringAppearanceOptions.Font.GetTextWidth(tempLine);
					if (stringLayoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Left)
					{
						vectorAxisX = 0;
					}
					// Center and Right offsets come from the layout width. Example: width 200 and
					// a line 120 wide give 40 for center and 80 for right. A line wider than the
					// box gives a negative offset.
					if (stringLayoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Center)
					{
						vectorAxisX = (stringLayoutOptions.Width - lineWidth) / 2;
					}
					if (stringLayoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Right)
					{
						vectorAxisX = (stringLayoutOptions.Width - lineWidth);
					}

					// Text moves are relative, so the previous line's horizontal offset is taken
					// away. The vertical step is the previous line's, which is zero for the first
					// line.
					Mivoza.Pdf.NetStandard.GraphicsHelper.MoveTextPosition(this.graphicsContentStream.InternalStream, vectorAxisX - previousAxesX, previousAxesY);

					byte[] wordsData;

					// Justified spacing is used for every line except lines ending in a break and
					// the last line, which are drawn as normal text.
					if (stringLayoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Justified && isLineFeed == false && i != lines.Count - 1)
					{
						wordsData = stringAppearanceOptions.Font.EncodeJustifiedString(tempLine, stringLayoutOptions.Width, stringAppearanceOptions.Font.AllocateTextFile);
					}
					else
					{
						wordsData = stringAppearanceOptions.Font.EncodeString(tempLine, stringAppearanceOptions.Font.AllocateTextFile);
					}

					Mivoza.Pdf.NetStandard.GraphicsHelper.ShowTextArray(this.graphicsContentStream.InternalStream, wordsData);

					// Records three values per line, the start x, the baseline y and the width,
					// which the decoration loop reads in steps of three.
					textDecorationSegments.Add(originX + vectorAxisX);
					textDecorationSegments.Add(originY + accumulatedVectorY);
					textDecorationSegments.Add(lineWidth);
					// The step to the next line is the font's line advance plus the extra line
					// spacing, negated because it moves downward.
					previousAxesY = -(stringAppearanceOptions.Font.LineHeight + stringLayoutOptions.LineSpacingAdjustment);
					previousAxesX = vectorAxisX;
					accumulatedVectorY = accumulatedVectorY - previousAxesY;
				}

				// Closes the text object before the decorations are drawn, since those are drawn
				// as separate graphics.
				Mivoza.Pdf.NetStandard.GraphicsHelper.EndText(this.graphicsContentStream.InternalStream);
				if (structureElement != null)
				{
					this.EndStructureElement();
				}

				//paint decorations
				if (font.Underline || font.Strikethrough)
				{
					if (structureElement != null)
					{
						this.BeginArtifactMarkedContent();
					}

					double hightCapitalI = font.GetTextWidth("i");
					double widthM = font.GetTextWidth("m");
					double lineWidth;

					if (hightCapitalI == widthM)
					{
						lineWidth = hightCapitalI / 10;
					}
					else
					{
						lineWidth = hightCapitalI / 3;
					}

					// Unlike single-line drawing, this pen uses the full thickness, and
					// strikethrough always uses half of CapHeight and ignores
					// StrikethroughOffset.
					PdfPen tempPen = new PdfPen(brush != null ? brush.Color : pen.Color, lineWidth);

					//paint decorations
					for (int i = 0; i < textDecorationSegments.Count; i += 3)
					{
						if (font.Underline)
						{
							double vectorAxisX1 = textDecorationSegments[i];
							double vectorAxisY1 = textDecorationSegments[i + 1] + lineWidth;
							double vectorAxisX2 = vectorAxisX1 + textDecorationSegments[i + 2];
							double vecotrAxisY2 = textDecorationSegments[i + 1] + lineWidth;
							Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(originX, originY, vectorAxisX1, vectorAxisY1, stringLayoutOptions.Rotation, out vectorAxisX1, out vectorAxisY1);
							Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(originX, originY, vectorAxisX2, vecotrAxisY2, stringLayoutOptions.Rotation, out vectorAxisX2, out vecotrAxisY2);
							this.DrawLine(tempPen, vectorAxisX1, vectorAxisY1, vectorAxisX2, vecotrAxisY2);
						}

						if (font.Strikethrough)
						{
							double vectorAxisX1 = textDecorationSegments[i];
							double vectorAxisY1 = textDecorationSegments[i + 1] - font.CapHeight / 2;
							double vectorAxisX2 = vectorAxisX1 + textDecorationSegments[i + 2];
							double vecotrAxisY2 = textDecorationSegments[i + 1] - font.CapHeight / 2;
							Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(originX, originY, vectorAxisX1, vectorAxisY1, stringLayoutOptions.Rotation, out vectorAxisX1, out vectorAxisY1);
							Mivoza.Pdf.NetStandard.GraphicsHelper.RotatePoint(originX, originY, vectorAxisX2, vecotrAxisY2, stringLayoutOptions.Rotation, out vectorAxisX2, out vecotrAxisY2);
							this.DrawLine(tempPen, vectorAxisX1, vectorAxisY1, vectorAxisX2, vecotrAxisY2);
						}
					}

					if (structureElement != null)
					{
						this.EndMarkedContent();
					}
				}
			}
		}

		/// <summary>Sets PDF clipping region to the intersection of the current clipping region and the specified path.</summary>
		/// <param name="path">PdfPath object representing the path to use for clipping.</param>
		public void SetClip(Mivoza.Pdf.Graphics.PdfPath path)
		{
			this.SetClip(path, PdfFillMode.NonZeroWinding);
		}

		/// <summary>Sets PDF clipping region to the intersection of the current clipping region and the specified path.</summary>
		/// <param name="path">PdfPath object representing the path to use for clipping.</param>
		/// <param name="fillMode">
		/// Specifies how the interior of the path is determined.In PDF, there are two ways for determining the interior of a path: the nonzero winding number rule and the even-odd rule.
		/// </param>
		public void SetClip(Mivoza.Pdf.Graphics.PdfPath path, PdfFillMode fillMode)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path", "path cannot be null.");
			}

			// The path is written and then marked as a clip. The clip holds until the enclosing
			// saved state is restored, so wrap clipping in SaveGraphicsState and
			// RestoreGraphicsState to limit it.
			path.Operators.WriteTo(this.graphicsContentStream.InternalStream);

			if (fillMode == PdfFillMode.NonZeroWinding)
			{
				Mivoza.Pdf.NetStandard.GraphicsHelper.ClipNonZero(this.graphicsContentStream.InternalStream);
			}
			else
			{
				Mivoza.Pdf.NetStandard.GraphicsHelper.ClipEvenOdd(this.graphicsContentStream.InternalStream);
			}
		}

		/// <summary>
		/// Saves the state of the PdfGraphics for later restoring from a successive call PdfGraphics.RestoreGraphicsState method.
		/// PdfGraphics.SaveGraphicsState and PdfGraphics.RestoreGraphicsState methods must be called in pairs.
		/// </summary>
		public void SaveGraphicsState()
		{
			// The new state copies the current one, so which attributes count as already written
			// carries over into the nested level.
			PdfGraphicsState state = new PdfGraphicsState(this.CurrentState);

			graphicsState.Push(state);
			Mivoza.Pdf.NetStandard.GraphicsHelper.SaveGraphicsState(this.graphicsContentStream.InternalStream);
		}

		/// <summary>
		///  Restores the state of the PdfGraphics saved by a call to PdfGraphics.SaveGraphicsState.
		///  PdfGraphics.SaveGraphicsState and PdfGraphics.RestoreGraphicsState methods must be called in pairs.
		/// </summary>
		public void RestoreGraphicsState()
		{
			// The base state is never popped, so a restore without a matching save throws and
			// writes nothing.
			if (graphicsState.Count == 1)
			{
				throw new InvalidOperationException("Invalid graphics state restore.");
			}
			Mivoza.Pdf.NetStandard.GraphicsHelper.RestoreGraphicsState(this.graphicsContentStream.InternalStream);
			graphicsState.Pop();
		}

		/// <summary>Compress the graphics content stream using FlateDecode filter and closes the graphics. PdfGraphics cannot be used after calling this method.</summary>
		public void CompressAndClose()
		{
			// The filter is set together with replacing the data. After this, drawing would add
			// uncompressed bytes to a stream marked as compressed, until Reset clears it.
			this.graphicsContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
			this.graphicsContentStream.InternalStream = StreamFilters.Deflate(this.graphicsContentStream.InternalStream);
		}

		/// <summary>Sets the extended graphic state.</summary>
		/// <param name="extendedGraphicState">The extended graphic state to set.</param>
		public void SetExtendedGraphicState(PdfExtendedGraphicState extendedGraphicState)
		{
			string extGStateName = this.graphicsContainer.GetExtGStateResourceName(extendedGraphicState);
			Mivoza.Pdf.NetStandard.GraphicsHelper.SetExtGState(this.graphicsContentStream.InternalStream, extGStateName);
		}

		/// <summary>
		/// Multiplies the current transform matrix by the specified matrix.
		/// The matrix is specified as a PDF concatenation matrix where the first six elements of it are encoded.
		/// | m11 m12 |
		/// | m21 m22 |
		/// | tx ty |
		/// </summary>
		/// <param name="m11">X-Scale</param>
		/// <param name="m12">+Y-Rotation</param>
		/// <param name="m21">+X-Rotation</param>
		/// <param name="m22">Y-Scale</param>
		/// <param name="tx">X-Translation</param>
		/// <param name="ty">Y-Translation</param>
		public void MultiplyTransform(double m11, double m12, double m21, double m22, double tx, double ty)
		{
			// Appends to the current matrix instead of replacing it; use saved states to undo the
			// change.
			Mivoza.Pdf.NetStandard.GraphicsHelper.ConcatMatrix(this.graphicsContentStream.InternalStream, m11, m12, m21, m22, tx, ty);
		}

		/// <summary>Applies the specified translation vector (tx, ty) to the current transform matrix.</summary>
		/// <param name="tx">x-value translation function.</param>
		/// <param name="ty">y-value translation function.</param>
		public void TranslateTransform(double tx, double ty)
		{
			MultiplyTransform(1.0, 0.0, 0.0, 1.0, tx, ty);
		}

		/// <summary>Applies the specified scale factors (sx, sy) to the current transform matrix.</summary>
		/// <param name="sx">x-value scale factor.</param>
		/// <param name="sy">y-value scale factor.</param>
		public void ScaleTransform(double sx, double sy)
		{
			MultiplyTransform(sx, 0.0, 0.0, sy, 0, 0);

		}

		/// <summary>Draws the specified form XObject using its original size at the specified location.</summary>
		/// <param name="formXObject">PdfFormXObject object to draw.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn form XObject.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn form XObject.</param>
		/// <param name="width">Width of the drawn form XObject.</param>
		/// <param name="height">Height of the drawn form XObject.</param>
		public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height)
		{
			DrawFormXObject(formXObject, x, y, width, height, 0, PdfFlipDirection.NoFlip);
		}

		/// <summary>Draws the specified form XObject using its original size at the specified location.</summary>
		/// <param name="formXObject">PdfFormXObject object to draw.</param>
		/// <param name="x">X-coordinate of the upper-left corner of the drawn form XObject.</param>
		/// <param name="y">Y-coordinate of the upper-left corner of the drawn form XObject.</param>
		/// <param name="width">Width of the drawn form XObject.</param>
		/// <param name="height">Height of the drawn form XObject.</param>
		/// <param name="rotation">Rotation angle of the shape in degrees.</param>
		/// <param name="flipDirection">Specifies the direction in which to flip.</param>
		public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height, double rotation, PdfFlipDirection flipDirection)
		{
			if (formXObject == null)
			{
				throw new ArgumentNullException("formXObject", "formXObject cannot be null");
			}

			// Zero sizes are rejected because the drawn size is divided by the form size to get
			// the scale.
			if (width == 0)
			{
				throw new ArgumentOutOfRangeException("width", "Form XObject width cannot be zero");
			}

			if (height == 0)
			{
				throw new ArgumentOutOfRangeException("height", "Form XObject height cannot be zero");
			}

			PdfSvgDrawing svgDrawing = formXObject as PdfSvgDrawing;

			// An SVG drawing is rendered into its form the first time it is used, before its
			// resource is registered.
			if (svgDrawing != null && svgDrawing.IsRendered == false)
			{
				svgDrawing.RenderSvgDrawing();
			}

			string resourceName = this.graphicsContainer.GetXObjectResourceName(formXObject.ContentStreamContainer);
			int verticalFlipFactor = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
			int horizontalFlipFactor = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

			// Creates or cleans up logical structure element if supplied.
			bool elementBegined = false;
			if (formXObject.StructureElement != null)
			{
				if (formXObject.StructureElement.Children == null)
				{
					BeginStructureElement(formXObject.StructureElement);
					elementBegined = true;
				}
			}

			// Scale is the drawn size over the form's own size. Example: a 100 wide form drawn 50
			// wide gives 0.5. A form of zero width or height would make this infinite.
			Mivoza.Pdf.NetStandard.GraphicsHelper.DrawXObject(this.graphicsContentStream.InternalStream, resourceName, x, y, width, height, rotation, (width / formXObject.Width), (height / formXObject.Height), verticalFlipFactor, horizontalFlipFactor);



			// Close logical structure element.
			if (elementBegined)
			{
				EndStructureElement();
			}
		}

		/// <summary>Marks the beginning of a marked content sequence.</summary>
		/// <param name="tag">Mark tag.</param>
		/// <param name="inlineDictionary">PdfCosDictionary dictionary object encoded inline within the Pdf stream.</param>
		public void BeginMarkedContent(string tag, PdfCosDictionary inlineDictionary)
		{
			Mivoza.Pdf.NetStandard.GraphicsHelper.BeginMarkedContent(this.graphicsContentStream.InternalStream, tag, inlineDictionary);
		}

		/// <summary>Marks the beginning of a artifact marked content sequence.</summary>
		public void BeginArtifactMarkedContent()
		{
			PdfCosDictionary dictionary = new PdfCosDictionary();
			dictionary[PdfNames.Type] = PdfNames.Layout;
			BeginMarkedContent("/Artifact", dictionary);
		}

		/// <summary>Marks the end of a marked content sequence.</summary>
		public void EndMarkedContent()
		{
			Mivoza.Pdf.NetStandard.GraphicsHelper.EndMarkedContent(this.graphicsContentStream.InternalStream);
		}

		/// <summary>Marks the beginning of a structure element sequence.</summary>
		/// <param name="structureElement">PdfStructureElement instance contains associated marked content.</param>
		public void BeginStructureElement(Mivoza.Pdf.LogicalStructure.PdfStructureElement structureElement)
		{
			if (structureElement == null)
			{
				throw new ArgumentNullException("structureElement cannot be null.");
			}

			if (string.IsNullOrEmpty(structureElement.Type))
			{
				throw new ArgumentException("PdfStructureElement.Type property must be set before calling this method.");
			}

			// If no page is set yet, or the page is this one, the marked content is added as a
			// bare identifier. Content on another page needs a reference that names the page.
			if (structureElement.Page == null || structureElement.Page == graphicsContainer)
			{
				structureElement.Page = this.graphicsContainer as PdfPage;
				structureElement.AppendChild(new PdfMarkedContentSequenceIdentifier(mcidCount));
			}
			else
			{
				var mcr = new PdfMarkedContentReference();
				mcr.Page = this.graphicsContainer as PdfPage;
				mcr.Identifier = mcidCount;
				structureElement.AppendChild(mcr);
			}

			PdfCosDictionary properties = new PdfCosDictionary();
			properties[PdfNames.MCID] = new PdfCosNumber(mcidCount);

			// The marked content tag is the structure type, and its properties carry the
			// identifier that links the content back to the element.
			BeginMarkedContent("/" + structureElement.Type, properties);

			this.graphicsContainer.MapMarkedContentIdentifierToStructureElement(mcidCount, structureElement);

			// Identifiers increase only here, so each tagged sequence in this stream keeps a
			// unique number.
			mcidCount++;
		}

		/// <summary>Marks the end of a structure element sequence.</summary>
		public void EndStructureElement()
		{
			// Structure sequences close with the same end operator as other marked content, so
			// Begin and End calls must nest correctly across both kinds.
			this.EndMarkedContent();
		}
	}
}
