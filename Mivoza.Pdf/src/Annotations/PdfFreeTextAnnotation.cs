/*
 * Reads and rebuilds the appearance of a PDF free text annotation. The constructor calls
 * LoadAppearance, which parses the /DA string and resolves the font into freeTextFont. TextColor
 * parses the same string for a colour operator, and InteriorColor, BorderColor and BorderWidth
 * read /C and /BS. CreateAppearance runs again each time Rectangle is set and combines all of
 * these into a new normal appearance stream: a border, a clip inside it, the interior fill,
 * rewritten /DR and /DA entries, and the contents laid out line by line.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents free text annotation.
    /// </summary>
	public class PdfFreeTextAnnotation : PdfMarkupAnnotation
	{
        #region Fields

        /// <summary>
        /// Appearance font.
        /// </summary>
        protected PdfFont appearanceFont;

        /// <summary>
        /// Free text annotation font.
        /// </summary>
        private PdfFont freeTextFont;

        #endregion // Fields.

        #region Construction

        /// <summary>
        /// LoadAppearance reads the font from /DA, so it must run after the base constructor has set
        /// up the dictionary.
        /// </summary>
        internal PdfFreeTextAnnotation(PdfCosDictionary annotationDictionary) : base(annotationDictionary)
		{
			annotationType = PdfAnnotationType.FreeText;

			LoadAppearance();
		}

        #endregion // Construction code.

        #region Properties

        /// <summary>
        /// Gets the contents.
        /// </summary>
        public override string Contents
		{
			get
			{
				return base.Contents;
			}
		}

        /// <summary>
        /// Gets the annotation interior color.
        /// </summary>
        public PdfColor InteriorColor
		{
			get
			{
				PdfColor color = null;
				// The /C array's length picks the colour model: 1 is gray, 3 is RGB, 4 is CMYK,
				// and any other length gives null.
				PdfCosArray c = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (c != null)
				{
					double[] values = c.ToDoubleArray();

					switch (values.Length)
					{
						case 1:
                            color = new PdfGrayColor(values[0]);
							break;
						case 3:
                            // Each 0..1 component is scaled and rounded to a byte, e.g. 0.5 gives
                            // 127.5 + 0.5 = 128.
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

        /// <summary>
        /// Gets the annotation border color.
        /// </summary>
        public PdfColor BorderColor
		{
			get
			{
				PdfColor color = null;
				PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					// The border colour is read from /BC inside /BS, with the same
					// length-to-colour-model mapping as InteriorColor.
					PdfCosArray c = bs[PdfNames.BC] as PdfCosArray;
					if (c != null)
					{
						double[] values = c.ToDoubleArray();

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
				}
				return color;
			}
		}

        /// <summary>
        /// Gets the annotation border width.
        /// </summary>
        public double BorderWidth
		{
			get
			{
				// A width of 1 is returned both when /BS is absent and when it has no /W entry.
				double borderWidth = 1;
				PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (bs != null)
				{
					borderWidth = bs.GetKeyValueAsDouble("/W", 1);
				}
				return borderWidth;
			}
		}

        /// <summary>
        /// Gets free text annotation font.
        /// </summary>
        public PdfFont Font
		{
			get
			{
				return freeTextFont;
			}
		}

        /// <summary>
        /// Gets free text annotation text color.
        /// </summary>
        public PdfColor TextColor
		{
			get
			{
				PdfColor color = null;

				string da = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);

				if (da != "")
				{
                    // Unlike LoadAppearance, '/' is not a separator here, so font names keep their
                    // slash; only the colour operators matter.
                    string[] daParts = da.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

					// The scan runs from the end and stops at the first colour it builds, so the
					// last colour operator in /DA wins; for "/Helv 12 Tf 0 g" the "g" at the end
					// gives gray 0.
					for (int i = daParts.Length - 1; i >= 0; i--)
					{
						string s = daParts[i];

						if (s == "g")
						{
							double g;

							Double.TryParse(daParts[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out g);

                            color = new PdfGrayColor(g);
						}
						else
							if (s == "rg")
							{
								double r;
								double g;
								double b;

								// Operands sit just before the operator, so the last component
								// comes first when reading backwards; the constructor call below
								// puts them back in source order.
								Double.TryParse(daParts[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r);
								Double.TryParse(daParts[i - 2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out g);
								Double.TryParse(daParts[i - 3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out b);

                                color = new PdfRgbColor((byte)((255 * b) + 0.5), (byte)((255 * g) + 0.5), (byte)((255 * r) + 0.5));
							}
							else
								if (s == "k")
								{
									double c;
									double m;
									double y;
									double k;

									Double.TryParse(daParts[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out c);
									Double.TryParse(daParts[i - 2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out m);
									Double.TryParse(daParts[i - 3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);
									Double.TryParse(daParts[i - 4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out k);

                                    // c to k were read from the nearest operand outwards, so
                                    // passing k, y, m, c restores the written order of the four
                                    // operands.
                                    color = new PdfCmykColor(k, y, m, c);
								}
								else
									if (s == "sc")
									{
										List<double> values = new List<double>();

										// Operands are gathered backwards until a token fails to
										// parse as a number; inserting at index 0 keeps them in
										// their written order.
										for (int j = i - 1; j >= 0; j--)
										{
											double v = 0;

											if (!Double.TryParse(daParts[j], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
											{
												break;
											}
											else
											{
												values.Insert(0, v);
											}
										}

										// As with /C, the count of numbers picks gray, RGB or
										// CMYK, and any other count leaves color null so the scan
										// goes on.
										switch (values.Count)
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

						if (color != null)
						{
							break;
						}
					}
				}
				return color;
			}
		}

        #endregion // Properties.

        #region Methods

        internal override PdfStandardRectangle Rectangle
		{
			get
			{
				return base.Rectangle;
			}
			// Setting the rectangle rebuilds the appearance stream at once, so the drawn box
			// follows the new size.
			set
			{
				base.Rectangle = value;

				CreateAppearance();
			}
		}

        internal override void LoadAppearance()
		{
			base.LoadAppearance();

			string fontName = "";
			double fontSize = 0;

			string da = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);

			if (da != "")
			{
				// '/' is a separator here, so "/Helv 12 Tf" splits into "Helv", "12" and "Tf", and
				// the slash is added back below.
				string[] daParts = da.Split(new char[] { ' ', '/', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

				// There is no break, so each Tf found while scanning backwards overwrites the
				// previous one and the earliest Tf in the string decides the name and size.
				for (int i = daParts.Length - 1; i >= 0; i--)
				{
					if (daParts[i] == "Tf")
					{
						if (i - 2 >= 0)
						{
							fontName = "/" + daParts[i - 2];
						}

						Double.TryParse(daParts[i - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fontSize);
					}
				}
			}

			if (fontName != "")
			{
				// The name is resolved through FindFont; when nothing is found, freeTextFont keeps
				// its earlier value.
				PdfCosDictionary fontContainer = FormFieldHelper.FindFont(AnnotationDictionary, fontName);

				if (fontContainer != null)
				{
					freeTextFont = PdfFont.FromDictionary(fontContainer);

					if (freeTextFont != null)
					{
						freeTextFont.Size = fontSize;
					}
				}
			}
		}

		private string BuildDefaultAppearance(PdfFont font, PdfColor color)
		{
			string content = "";

			if (font != null)
			{
				// Invariant culture keeps '.' as the decimal separator, and "0.######" drops
				// trailing zeros, so a size of 12 is written as "12" and 10.5 as "10.5".
				content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.BaseFontWithoutSubsetTag, font.Size);
			}

			string color_string = "";

			if (color != null)
			{
				double[] values = color.ColorComponents;

				// The component count picks the operator: 1 gives g, 3 gives rg, 4 gives k; any
				// other count adds no colour.
				switch (values.Length)
				{
					case 1:
						color_string = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######} g ", values[0]);
						break;
					case 3:
						color_string = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", values[0], values[1], values[2]);
						break;
					case 4:
						color_string = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", values[0], values[1], values[2], values[3]);
						break;
				}
			}

			// Font first and colour second, each ending with a space, so the result can be written
			// straight into a content stream or stored as /DA.
			return content + color_string;
		}

		internal override void CreateAppearance()
		{
			// An empty rectangle leaves the existing appearance untouched.
			if (Rectangle.IsEmpty)
			{
				return;
			}

			PdfStandardRectangle r = Rectangle;
			int rotation = Rotation;

			double width = r.Width;
			double height = r.Height;

			// For quarter-turn rotations the box is drawn in unrotated space, so width and height
			// swap; the matrix from GetUnrotateMatrix then maps it back onto the page.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double t = width;
				width = height;
				height = t;
			}

            NormalAppearance = new PdfAnnotationAppearance(width, height);

			NormalAppearance.Graphics.Reset();

			PdfCosArray matrix = GetUnrotateMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

			PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources == null)
			{
				resources = new PdfCosDictionary();
				appearance.ContentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosArray procset = new PdfCosArray();
			procset.Add(PdfNames.PDF);
			procset.Add(PdfNames.Text);
			procset.Add(PdfNames.ImageC);
			procset.Add(PdfNames.ImageB);
			procset.Add(PdfNames.ImageI);
			resources[PdfNames.ProcSet] = procset;

			// Only opacities in [0, 1) get a graphics state named /Opacity, which sets both stroke
			// (CA) and fill (ca) alpha and is applied with the gs operator before any drawing.
			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer gs = new PdfCosDictionaryContainer();
				gs[PdfNames.Type] = PdfNames.ExtGState;
				gs[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				gs[PdfNames.ca] = new PdfCosNumber(this.Opacity);

				PdfCosDictionary states = new PdfCosDictionary();
				states["/Opacity"] = gs;

				resources[PdfNames.ExtGState] = states;

				TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Opacity gs\r\n");
			}

			// The border is stroked first, then the path is clipped to the area inside it, so the
			// background fill and the text cannot paint over the border.
			double[] borderOffsets = DrawBorder(appearance, false);
            GraphicsHelper.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, borderOffsets[0],
                borderOffsets[1], width - borderOffsets[0] - borderOffsets[2], height - borderOffsets[1] - borderOffsets[3], 0);
            GraphicsHelper.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);
			
			PdfColor ic = this.InteriorColor;

			if (ic != null)
			{
				this.DrawBackground(appearance, ic);
			}

			// Without a resolved font, only the border and background are written.
			if (this.Font == null)
			{
				appearance.Graphics.CompressAndClose();
				return;
			}

			PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
			if (dr == null)
			{
				dr = new PdfCosDictionary();
				AnnotationDictionary[PdfNames.DR] = dr;
			}

			// A new font dictionary replaces any existing /DR fonts, leaving only this
			// annotation's font.
			PdfCosDictionary fonts = new PdfCosDictionary();
			dr[PdfNames.Font] = fonts;

			fonts[this.Font.BaseFontWithoutSubsetTag] = this.Font.FontDictionary;

			string fontAndColor = BuildDefaultAppearance(this.Font, this.TextColor);
			AnnotationDictionary[PdfNames.DA] = new PdfCosString(fontAndColor);

			string contents = this.Contents;
			// The text font can differ from the /DA font: a TrueType font that cannot encode the
			// contents is swapped for its fallback in the stream but not in /DA.
			PdfFont font = this.appearanceFont;
			if (font == null)
			{
				font = this.Font;
				PdfTrueTypeFont ttfFont = font as PdfTrueTypeFont;

				if (ttfFont != null)
				{
					bool isUnicode = false;
					// Any character above 255, or text the font's encoding cannot take, switches
					// to the font returned by GetFallbackFont.
					for (int i = 0; i < contents.Length; i++)
					{
						if (contents[i] > 255)
						{
							isUnicode = true;
							break;
						}
					}

					if (isUnicode || !ttfFont.Encoding.CanEncode(contents))
					{						
						font = ttfFont.GetFallbackFont();
					}

					// Used glyphs are recorded on whichever font ends up drawing the text.
					font.RecordUsedGlyphs(contents);
				}
			}
			else
			{
				font.RecordUsedGlyphs(contents);
			}

			PdfCosDictionary fontResources = resources[PdfNames.Font] as PdfCosDictionary;
			if (fontResources == null)
			{
				fontResources = new PdfCosDictionary();
				resources[PdfNames.Font] = fontResources;
			}
			fontResources[font.BaseFontWithoutSubsetTag] = font.FontDictionary;

            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

			string streamFontAndColor = BuildDefaultAppearance(font, this.TextColor);
            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, streamFontAndColor);
            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

			List<string> lines = null;
			double y = 0;
			double lineGap = 1.2f;

			PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
			layoutOptions.Width = width;
            lines = TextLayout.BreakTextIntoLines(contents, font, layoutOptions);

			// The first baseline sits one font size below the top; if the font is taller than the
			// box, it is set to 1 so the text still starts inside.
			y = height - font.Size;

			if (y < 0)
			{
				y = 1;
			}

			double offsetY = y;
			// Td moves are relative. The first line moves to (offsetX, first baseline), and later
			// lines move 0 horizontally and down by size × 1.2. E.g. height 50 and size 10 give
			// baselines 40, 28, 16.
			double offsetX = borderOffsets[0] * 2;
			double lastOffsetX = 0;

			for (int i = 0; i < lines.Count; i++)
			{
				// The left inset is twice the border width but at least 2, so a 1-point border
				// gives 2 and a 3-point border gives 6.
				offsetX = Math.Max(borderOffsets[0] * 2, 2);

                TokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { offsetX - lastOffsetX, offsetY });
                TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");
				// Line breaks left by the layout are removed before the line is encoded with the
				// chosen font.
				byte[] textBytes = font.EncodeString(lines[i].TrimEnd('\r', '\n'), false);
				appearance.Graphics.ContentStream.InternalStream.Write(textBytes, 0, textBytes.Length);
                TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

				lastOffsetX = offsetX;
				offsetY = -font.Size * lineGap;
			}

            TokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

			appearance.Graphics.CompressAndClose();
		}

		/// <summary>
		/// The rectangle is stroked half a border width in from each edge so the whole stroke stays
		/// inside the box. The returned left, bottom, right and top offsets equal the full width,
		/// or are all zero when there is no colour or the width is not positive.
		/// </summary>
		private double[] DrawBorder(PdfAnnotationAppearance appearance, bool isBorderEnabled)
		{
			PdfColor borderColor = this.BorderColor;
			double borderWidth = this.BorderWidth;

			double topOffset = 0;
			double leftOffset = 0;
			double rightOffset = 0;
			double bottomOffset = 0;

			if (borderColor != null)
			{
				if (borderWidth > 0)
				{
					double width = appearance.Width;
					double height = appearance.Height;

					GraphicsHelper.MoveTo(appearance.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
					GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, width - borderWidth / 2, borderWidth / 2);
					GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, width - borderWidth / 2, height - borderWidth / 2);
					GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, borderWidth / 2, height - borderWidth / 2);
                    GraphicsHelper.ClosePath(appearance.Graphics.ContentStream.InternalStream);

					GraphicsHelper.SetStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace.Name);

					// Encode writes the colour's components into the shared doubleBuffer and
					// returns how many it wrote, which SetStrokeColor uses as the count.
					int c = borderColor.Encode(doubleBuffer, 0);
					GraphicsHelper.SetStrokeColor(appearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace, doubleBuffer, 0, c);

                    GraphicsHelper.SetLineWidth(appearance.Graphics.ContentStream.InternalStream, borderWidth);

                    GraphicsHelper.StrokePath(appearance.Graphics.ContentStream.InternalStream);

					bottomOffset = borderWidth;
					rightOffset = borderWidth;
					topOffset = borderWidth;
					leftOffset = borderWidth;
				}
			}

			return new double[] { leftOffset, bottomOffset, rightOffset, topOffset };
		}

		/// <summary>
		/// Fills the whole appearance box, but because the clip is already set by then, only the
		/// area inside the border is painted.
		/// </summary>
		private void DrawBackground(PdfAnnotationAppearance appearance, PdfColor interiorColor)
		{
			double width = appearance.Width;
			double height = appearance.Height;

            GraphicsHelper.MoveTo(appearance.Graphics.ContentStream.InternalStream, 0, 0);
            GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, width, 0);
            GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, width, height);
            GraphicsHelper.LineTo(appearance.Graphics.ContentStream.InternalStream, 0, height);
            GraphicsHelper.ClosePath(appearance.Graphics.ContentStream.InternalStream);

            GraphicsHelper.SetFillColorSpace(appearance.Graphics.ContentStream.InternalStream, interiorColor.ColorSpace.Name);

			int c = interiorColor.Encode(doubleBuffer, 0);

            GraphicsHelper.SetFillColor(appearance.Graphics.ContentStream.InternalStream, interiorColor.ColorSpace, doubleBuffer, 0, c);

            GraphicsHelper.FillPath(appearance.Graphics.ContentStream.InternalStream);
		}

        #endregion // Methods.
    }
}
