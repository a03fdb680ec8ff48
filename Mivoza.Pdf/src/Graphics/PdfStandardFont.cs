/*
 * Represents a built-in PDF font, either read back from an existing font dictionary or built from
 * a face value and a size. Faces valued below 100 take their widths and metrics from the
 * StandardFontData tables, indexed by the face value, and use single-byte WinAnsi encoding. Faces
 * valued 100 and above hand their work to a CjkStandardFont held in m_documentFont. Every width,
 * metric and encoding member checks whether that field is null to choose between the two paths.
 */
namespace Mivoza.Pdf.Graphics
{
	using System;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.NetStandard;

	public class PdfStandardFont : PdfFont
	{
		/// <summary>
		/// Only Create sets this, and only for faces valued 100 and up. While it is null, all
		/// measurements come from the StandardFontData tables.
		/// </summary>
		private CjkStandardFont m_documentFont;

		private PdfStandardFontFace m_fontFace;

		/// <summary>
		/// Maps the /BaseFont name of a parsed dictionary to a face. A missing or unmatched name
		/// leaves m_fontFace at the enum's default value. m_documentFont is never set here, so
		/// metrics always come from the tables.
		/// </summary>
		internal PdfStandardFont(PdfCosDictionary dictionary)
		{
			FontDictionary = dictionary;
			string a = dictionary.GetKeyValueAsString("/BaseFont", null);
			if (a == "/Helvetica")
			{
				m_fontFace = PdfStandardFontFace.Helvetica;
			}
			else if (a == "/Helvetica-Bold")
			{
				m_fontFace = PdfStandardFontFace.HelveticaBold;
			}
			else if (a == "/Helvetica-Oblique")
			{
				m_fontFace = PdfStandardFontFace.HelveticaItalic;
			}
			else if (a == "/Helvetica-BoldOblique")
			{
				m_fontFace = PdfStandardFontFace.HelveticaBoldItalic;
			}
			else if (a == "/Times-Roman")
			{
				m_fontFace = PdfStandardFontFace.TimesRoman;
			}
			else if (a == "/Times-Bold")
			{
				m_fontFace = PdfStandardFontFace.TimesRomanBold;
			}
			else if (a == "/Times-Italic")
			{
				m_fontFace = PdfStandardFontFace.TimesRomanItalic;
			}
			else if (a == "/Times-BoldItalic")
			{
				m_fontFace = PdfStandardFontFace.TimesRomanBoldItalic;
			}
			else if (a == "/Courier")
			{
				m_fontFace = PdfStandardFontFace.Courier;
			}
			else if (a == "/Courier-Bold")
			{
				m_fontFace = PdfStandardFontFace.CourierBold;
			}
			else if (a == "/Courier-Oblique")
			{
				m_fontFace = PdfStandardFontFace.CourierItalic;
			}
			else if (a == "/Courier-BoldOblique")
			{
				m_fontFace = PdfStandardFontFace.CourierBoldItalic;
			}
			else if (a == "/Symbol")
			{
				m_fontFace = PdfStandardFontFace.Symbol;
			}
			else if (a == "/ZapfDingbats")
			{
				m_fontFace = PdfStandardFontFace.ZapfDingbats;
			}
			SetFontMetrics();
		}

		public PdfStandardFont(PdfStandardFontFace fontFace, double size)
		{
			// Size must be set before Create runs, because the CJK branch passes it to
			// CjkStandardFont.
			Size = size;
			m_fontFace = fontFace;
			Underline = false;
			Strikethrough = false;
			FontDictionary = Create();
		}

		/// <summary>
		/// Any face not listed here reports true.
		/// </summary>
		public override bool Bold => m_fontFace switch
		{
			PdfStandardFontFace.Helvetica => false, 
			PdfStandardFontFace.HelveticaItalic => false, 
			PdfStandardFontFace.TimesRoman => false, 
			PdfStandardFontFace.TimesRomanItalic => false, 
			PdfStandardFontFace.Courier => false, 
			PdfStandardFontFace.CourierItalic => false, 
			PdfStandardFontFace.Symbol => false, 
			PdfStandardFontFace.ZapfDingbats => false, 
			_ => true, 
		};

		/// <summary>
		/// Any face not listed here reports true.
		/// </summary>
		public override bool Italic => m_fontFace switch
		{
			PdfStandardFontFace.Helvetica => false, 
			PdfStandardFontFace.HelveticaBold => false, 
			PdfStandardFontFace.TimesRoman => false, 
			PdfStandardFontFace.TimesRomanBold => false, 
			PdfStandardFontFace.Courier => false, 
			PdfStandardFontFace.CourierBold => false, 
			PdfStandardFontFace.Symbol => false, 
			PdfStandardFontFace.ZapfDingbats => false, 
			_ => true, 
		};

		internal override double GetCharWidth(char source)
		{
			if (m_documentFont == null)
			{
				// The character is encoded to WinAnsi, and its first byte indexes this face's
				// width row. For example, 'A' becomes byte 65 and reads entry 65.
				byte[] bytes = WinAnsiTableEncoding.Instance.GetBytes(source.ToString());
				return StandardFontData.CharacterWidths[(int)m_fontFace][bytes[0]];
			}
			return m_documentFont.GetCharWidth(source);
		}

		internal override double CapHeight
		{
			get
			{
				if (m_documentFont == null)
				{
					// Heights holds thousandths of the font size. A table value of 700 at size 12
					// gives 12 * 700 / 1000 = 8.4.
					return Size * StandardFontData.Heights[(int)m_fontFace] / 1000.0;
				}
				return m_documentFont.CapHeight;
			}
		}

		internal override double LineHeight
		{
			get
			{
				if (m_documentFont == null)
				{
					// Table-based faces use the font size itself as the line height.
					return Size;
				}
				return m_documentFont.LineHeight;
			}
		}

		internal override bool SortDockingPane
		{
			get
			{
				if (m_documentFont == null)
				{
					return true;
				}
				return m_documentFont.SortDockingPane;
			}
		}

		private PdfCosDictionaryContainer Create()
		{
			PdfCosDictionaryContainer pdfCosDictionaryContainer = null;
			int fontFace = (int)m_fontFace;
			// The face value alone picks the branch: 100 and above builds a CJK font, and anything
			// lower builds a Type1 dictionary.
			if (fontFace < 100)
			{
				pdfCosDictionaryContainer = new PdfCosDictionaryContainer();
				pdfCosDictionaryContainer[PdfNames.Type] = PdfNames.Font;
				pdfCosDictionaryContainer[PdfNames.Subtype] = PdfNames.Type1;
				// Only faces valued below 12 get an explicit /Encoding entry. Faces 12 to 99 are
				// written without one.
				if (fontFace < 12)
				{
					pdfCosDictionaryContainer[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
				}
				pdfCosDictionaryContainer[PdfNames.BaseFont] = new PdfCosName(StandardFontData.FontNames[fontFace]);
				encoding = new WinAnsiTableEncoding();
			}
			else
			{
				m_documentFont = new CjkStandardFont(m_fontFace, Size);
				pdfCosDictionaryContainer = m_documentFont.FontDictionary as PdfCosDictionaryContainer;
				encoding = new TwoByteEncoding();
			}
			// This call must follow the branch, because SetFontMetrics reads m_documentFont to
			// choose between table metrics and the CJK font's metrics.
			SetFontMetrics();
			return pdfCosDictionaryContainer;
		}

		private void SetFontMetrics()
		{
			if (m_documentFont == null)
			{
				int fontFace = (int)m_fontFace;
				// Stored names start with a slash, which Substring(1) drops before the name goes
				// into the metrics.
				string text = StandardFontData.FontNames[fontFace].Substring(1);
				double[] widths = StandardFontData.WidthTables[fontFace];
				double capHeight = StandardFontData.CapHeights[fontFace];
				double missingWidth = StandardFontData.MissingWidths[fontFace];
				// The x, descent, stemV and leading values have no table here and are passed as
				// zero.
				double x = 0.0;
				double xHeight = StandardFontData.Heights[fontFace];
				double ascent = StandardFontData.Ascents[fontFace];
				double descent = 0.0;
				double stemV = 0.0;
				double italicAngle = StandardFontData.ItalicAngles[fontFace];
				double leading = 0.0;
				fontMetrics = new PdfFontMetrics(text, capHeight, missingWidth, x, xHeight, ascent, descent, stemV, italicAngle, leading, widths);
			}
			else
			{
				fontMetrics = m_documentFont.Metrics;
			}
		}

		internal override byte[] EncodeString(string source, bool useMask)
		{
			if (m_documentFont == null)
			{
				// The escaped text is wrapped in parentheses to form a PDF literal string before
				// WinAnsi encoding. useMask only has an effect on the CJK path.
				source = "(" + EscapeString(source) + ")";
				return WinAnsiTableEncoding.Instance.GetBytes(source);
			}
			return m_documentFont.EncodeString(source, useMask);
		}
	}
}
