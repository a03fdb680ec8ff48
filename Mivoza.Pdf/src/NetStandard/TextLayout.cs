/*
 * Works out how text is drawn: the PDF text rendering mode for a pen and brush, the start point
 * after alignment and rotation, and the lines that result from wrapping to a width and trimming to
 * a height. BreakTextIntoLines produces the line list that FitLinesVertically filters, and the
 * latter also reports the Y position for the first kept line.
 */
using System.Collections.Generic;
using System;


namespace Mivoza.Pdf.NetStandard
{
	class TextLayout
	{
		/// <summary>
		/// Returns 2 (fill and stroke) when both pen and brush have a color, otherwise 1 (stroke)
		/// for a colored pen, 0 (fill) for a colored brush, and 3 (invisible) when neither has a
		/// color.
		/// </summary>
		internal static int GetTextRenderingMode(Graphics.PdfPen pen, Graphics.PdfBrush brush)
		{
			int renderingMode = 3;

			if (pen != null)
			{
				if (pen.Color != null && brush != null)
				{
					if (brush.Color != null)
					{
						renderingMode = 2;//fill and stroke
					}
				}
			}

			if (renderingMode == 3)
			{
				if (pen != null && pen.Color != null)
				{
					renderingMode = 1;
				}
				else if (brush != null && brush.Color != null)
				{
					renderingMode = 0;
				}
			}

			return renderingMode;
		}

		internal static void AlignTextPosition(string text, Graphics.PdfFont font, Graphics.PdfStringHorizontalAlign horizontalAlign, Graphics.PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
		{
			AlignTextPosition(font.GetTextWidth(text), font, horizontalAlign, verticalAlign, ref x, ref y, angle);
		}

		/// <summary>
		/// Top shifts by the full cap height, Middle by half and Bottom by none; Left uses no X
		/// offset, Center half the width and Right the full width. For example, Center with width
		/// 80 and x 100 gives 60 before rotation.
		/// </summary>
		internal static void AlignTextPosition(double textWidth, Graphics.PdfFont font, Graphics.PdfStringHorizontalAlign horizontalAlign, Graphics.PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
		{
			double offsetX = 0;
			double offsetY = 0;

			if (verticalAlign == Graphics.PdfStringVerticalAlign.Top)
			{
				offsetY = font.CapHeight;
			}

			if (verticalAlign == Graphics.PdfStringVerticalAlign.Middle)
			{
				offsetY = font.CapHeight / 2;
			}

			if (verticalAlign == Graphics.PdfStringVerticalAlign.Bottom)
			{
				offsetY = 0;
			}


			if (horizontalAlign == Graphics.PdfStringHorizontalAlign.Left)
			{
				offsetX = 0;
			}

			if (horizontalAlign == Graphics.PdfStringHorizontalAlign.Center)
			{
				offsetX = textWidth / 2;
			}

			if (horizontalAlign == Graphics.PdfStringHorizontalAlign.Right)
			{
				offsetX = textWidth;
			}

			OffsetTextPosition(ref x, ref y, offsetX, offsetY, angle);
		}

		/// <summary>
		/// Subtracts offsetX from x and adds offsetY to y, then passes the original and shifted
		/// points with the angle to GraphicsHelper.RotatePoint, whose outputs replace x and y.
		/// </summary>
		internal static void OffsetTextPosition(ref double x, ref double y, double offsetX, double offsetY, double angle)
		{
			double shiftedX = x - offsetX;
			double shiftedY = y + offsetY;

			GraphicsHelper.RotatePoint(x, y, shiftedX, shiftedY, angle , out x , out y );
		}

		internal static List<string> BreakTextIntoLines(string text, Graphics.PdfFont font, Graphics.PdfStringLayoutOptions layout)
		{
			List<string> lines = new List<string>();

			int fittedLength = 0;

			System.Text.StringBuilder textBuilder = new System.Text.StringBuilder(text);
			// StringBuilder.Replace edits the builder in place, so textBuilder already holds the
			// text with tabs turned into spaces.
			System.Text.StringBuilder replacedBuilder = textBuilder.Replace("\t", " ");

			string remainingText = textBuilder.ToString();

			while (true)
			{
				double maxWidth = layout.Width;

				// The extra 0.01 keeps a line that fits up to rounding on the current line. A
				// result of 0 ends wrapping, and a negative result is used as its absolute value.
				fittedLength = font.GetFittedTextLength(remainingText, maxWidth + 0.01f, layout);

				if (fittedLength == 0)
					break;

				if (fittedLength < 0)
					fittedLength = -fittedLength;

				string line = remainingText.Substring(0, fittedLength);

				lines.Add(line);

				char lastChar = line[line.Length - 1];

				if (fittedLength == remainingText.Length)
					break;

				remainingText = remainingText.Substring(fittedLength);
			}

			return lines;
		}

		internal static List<string> FitLinesVertically(List<string> lines, Graphics.PdfStringAppearanceOptions appearance, Graphics.PdfStringLayoutOptions layout, out double firstLineY)
		{
			firstLineY = double.NaN;

			double lineHeight = appearance.Font.LineHeight;

			// A height of zero or less means no height limit, so each branch keeps every line.
			bool isMultiline = layout.Height <= 0;

			List<string> visibleLines = new List<string>();

			if (layout.VerticalAlign == Graphics.PdfStringVerticalAlign.Top)
			{
				firstLineY = appearance.Font.CapHeight;
				double usedHeight = 0;

				for (int i = 0; i < lines.Count; i++)
				{
					if (isMultiline)
					{
						visibleLines.Add(lines[i]);
						continue;
					}

					// Top keeps adding lines while their total height stays within layout.Height,
					// with 0.001 allowed for rounding. The spacing adjustment enters lineHeight
					// only after the second line.
					if (usedHeight + lineHeight - layout.Height > 0.001)
					{
						i = lines.Count;
						break;
					}

					visibleLines.Add(lines[i]);
					usedHeight += lineHeight;

					if (i > 0)
						lineHeight = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
				}
			}

			if (layout.VerticalAlign == Graphics.PdfStringVerticalAlign.Middle)
			{
				// Middle centres the block, which is the cap height for the first line plus one
				// spaced line height per further line. With height 100, cap height 10, line height
				// 12 and three lines, the block is 34, yOffset 33 and firstLineY 43.
				double widthOfLines = appearance.Font.CapHeight;

				widthOfLines += ((lines.Count - 1) * (lineHeight + layout.LineSpacingAdjustment));

				double yOffset = (layout.Height - widthOfLines) / 2;

				double currentLineHeight = lineHeight;

				for (int i = 0; i < lines.Count; i++)
				{
					if (i == 0)
					{
						currentLineHeight = appearance.Font.CapHeight;
					}
					else
					{
						currentLineHeight = lineHeight;
					}

					if (isMultiline)
					{
						if (double.IsNaN(firstLineY))
						{
							firstLineY = yOffset + appearance.Font.CapHeight;
						}

						visibleLines.Add(lines[i]);
						continue;
					}

					// Lines positioned above the top of the box are skipped, the first line past
					// it sets firstLineY, and a line that would reach beyond Height ends the loop.
					if (yOffset + lineHeight > appearance.Font.CapHeight)
					{
						if (double.IsNaN(firstLineY))
						{
							firstLineY = yOffset + appearance.Font.CapHeight;
						}

						if (yOffset + currentLineHeight > layout.Height)
						{
							i = lines.Count;
							continue;
						}

						visibleLines.Add(lines[i]);
					}

					yOffset += currentLineHeight;

					if (i > 0)
						lineHeight = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
				}
			}

			// Bottom walks upward from Height, inserting at the front to keep order, and stops at
			// the first line whose cap height would rise above zero. With height 30, cap height
			// 10, line height 12 and three lines, the last two are kept and firstLineY is 18.
			if (layout.VerticalAlign == Graphics.PdfStringVerticalAlign.Bottom)
			{
				double yCoord = layout.Height;

				for (int i = lines.Count - 1; i >= 0; i--)
				{
					if (isMultiline)
					{
						if (i == 0)
						{
							firstLineY = yCoord;
						}

						visibleLines.Insert(0, lines[i]);
						yCoord -= lineHeight;
						continue;
					}

					if (yCoord - appearance.Font.CapHeight > 0)
					{
						visibleLines.Insert(0, lines[i]);
						yCoord -= lineHeight;

						if (i == 0)
						{
							firstLineY = yCoord + lineHeight;
						}
					}
					else
					{
						firstLineY = yCoord + lineHeight;
						i = -1;
						continue;
					}

					if (i > 0)
						lineHeight = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
				}
			}

			// An alignment that matches no branch yields an empty list with firstLineY still NaN.
			return visibleLines;
		}
	}
}
