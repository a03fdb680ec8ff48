/*
 * Loads the widths and descriptor metrics of a composite font once, in the constructor, from the
 * first element of its /DescendantFonts array, and answers width queries from that cache. The
 * constructor sets 1000 as the fallback width before LoadFontInfo runs, so a font without /DW or
 * /W still measures every code at 1000. CapHeight instead re-reads the descriptor on each access,
 * and EncodeString writes text as two-byte codes.
 */
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class CidType0Font : PdfFont
	{
		/// <summary>
		/// Holds only the codes listed in /W; GetCharWidth answers every other code with
		/// defaultWidth.
		/// </summary>
		System.Collections.Generic.Dictionary<int, int> charWidths;
		int defaultWidth;

		internal CidType0Font(PdfCosDictionary fontDictionary)
		{
			FontDictionary = fontDictionary;

			charWidths = new System.Collections.Generic.Dictionary<int, int>();
			defaultWidth = 1000;

			LoadFontInfo();
		}

		internal override double CapHeight
		{
			get
			{
				double capHeight = 750;

				PdfCosArray descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				PdfCosDictionary font = descendantFonts[0] as PdfCosDictionary;
				PdfCosDictionary fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
				// Falls back from /CapHeight to /Ascent to 750, then scales by Size / 1000: Size
				// 12 with /CapHeight 700 gives 8.4, and with neither key it gives 12 * 750 / 1000
				// = 9.
				capHeight = fontDescriptor.GetKeyValueAsDouble("/CapHeight", -1);

				if (capHeight < 0)
				{
					capHeight = fontDescriptor.GetKeyValueAsDouble("/Ascent", -1);

					if (capHeight < 0)
						capHeight = 750;
				}

				return (Size * capHeight) / 1000d;
			}
		}

		internal override double LineHeight
		{
			get
			{
				return Size;
			}
		}

		internal override bool SortDockingPane
		{
			get
			{
				return false;
			}
		}

		void LoadFontInfo()
		{
			PdfCosDictionary fontDescriptor = null;

			PdfCosArray descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;

			if (descendantFonts != null)
			{
				PdfCosDictionary font = descendantFonts[0] as PdfCosDictionary;

				if (font != null)
				{
					defaultWidth = font.GetKeyValueAsInt(PdfNames.DW, 1000);

					PdfCosArray W = font[PdfNames.W] as PdfCosArray;

					if (W != null)
					{
						PdfCosArray cosArray = null;

						int arrayLength = W.Length;

						// /W mixes two forms, and the index advances by the number of elements
						// each form uses: a first code followed by an array uses two, while a
						// first code, a last code and one width use three. For [1 [500 600] 10 12
						// 700], codes 1 and 2 get 500 and 600, and codes 10 to 12 get 700.
						for (int i = 0; i < arrayLength;)
						{
							int firstCode = (int)W.GetElementAsNumber(i);

							cosArray = W[i + 1] as PdfCosArray;

							int j, length;
							int charWidt;

							if (cosArray != null)
							{
								length = cosArray.Length;

								for (j = 0; j < length; j++)
								{
									charWidt = (int)cosArray.GetElementAsNumber(j);
									charWidths[firstCode + j] = charWidt;
								}

								i += 2;
							}
							else
							{
								int lastCode = (int)W.GetElementAsNumber(i + 1);
								charWidt = (int)W.GetElementAsNumber(i + 2);

								// The range is clipped to 0..65535, the values a char can hold, so
								// a range reaching 100000 fills 65536 entries and no more.
								int rangeStart = System.Math.Max(firstCode, char.MinValue);
								int rangeEnd = System.Math.Min(lastCode, char.MaxValue);

								for (j = rangeStart; j <= rangeEnd; j++)
								{
									charWidths[j] = charWidt;
								}

								i += 3;
							}
						}
					}

					fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
			}

			if (fontDescriptor != null)
			{
				string fontName = SyntaxHelper.UnescapeName(fontDescriptor.GetKeyValueAsString("/FontName", "/").Substring(1));

				PdfCosArray fontBBoxArray = fontDescriptor[PdfNames.FontBBox] as PdfCosArray;

				if (fontBBoxArray == null)
					fontBBoxArray = new PdfCosArray(new double[4]);

				double ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth;

				ascent = fontDescriptor.GetKeyValueAsDouble("/Ascent", 0);
				descent = fontDescriptor.GetKeyValueAsDouble("/Descent", 0);
				leading = fontDescriptor.GetKeyValueAsDouble("/Leading", 0);
				capHeight = fontDescriptor.GetKeyValueAsDouble("/CapHeight", 0);
				xHeight = fontDescriptor.GetKeyValueAsDouble("/XHeight", 0);
				stemV = fontDescriptor.GetKeyValueAsDouble("/StemV", 0);
				stemH = fontDescriptor.GetKeyValueAsDouble("/StemH", 0);
				avgWidth = fontDescriptor.GetKeyValueAsDouble("/AvgWidth", 0);
				maxWidth = fontDescriptor.GetKeyValueAsDouble("/MaxWidth", 0);

				fontMetrics = new PdfFontMetrics(
					fontName,
					ascent,
					descent,
					leading,
					capHeight,
					xHeight,
					stemV,
					stemH,
					avgWidth,
					maxWidth,
					fontBBoxArray.ToDoubleArray());
			}
		}

		internal override byte[] EncodeString(string text, bool force)
		{
			// The two-byte codes go into a hex string, so no byte of them needs escaping.
			return WinAnsiTableEncoding.Instance.GetBytes(StringHelper.ToHexString(TwoByteEncoding.Instance.GetBytes(text)));
		}

		internal override double GetCharWidth(char charCode)
		{
			int width = defaultWidth;

			if (!charWidths.TryGetValue(charCode, out width))
				width = defaultWidth;

			return width;
		}
	}
}
