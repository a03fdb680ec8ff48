/*
 * Wraps a loaded Type1 font dictionary. The constructor turns /Widths into a 256-slot table by
 * character code, reads /Encoding, and builds font metrics from /FontDescriptor when one is
 * present. Text is encoded as hex for two-byte encodings and as a parenthesized literal string
 * otherwise, and widths are looked up by each character's WinAnsi byte.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a Type1 font dictionary.
    ///</summary>
    public class PdfType1Font : PdfFont
    {
        /// <summary>
        /// Glyph widths indexed by one-byte character code; codes without an entry stay 0, and the
        /// array is null when the dictionary has no /Widths array.
        /// </summary>
        private double[] widths;

        internal PdfType1Font(PdfCosDictionary dictionary)
        {
            FontDictionary = dictionary;
            PdfCosArray pdfCosArray = dictionary[PdfNames.Widths] as PdfCosArray;
            if (pdfCosArray != null)
            {
                double[] c = pdfCosArray.ToDoubleArray();
                int firstChar = dictionary.GetKeyValueAsInt("/FirstChar", 0);
                int lastChar = dictionary.GetKeyValueAsInt("/LastChar", 0xff);
                widths = new double[256];
                // /FirstChar and /LastChar default to 0 and 255, the range is clamped to 0..255,
                // and the loop stops early when /Widths runs out; for example, FirstChar 32 with
                // 95 widths fills slots 32 to 126 from entries 0 to 94.
                int start = firstChar < 0 ? 0 : firstChar;
                int end = lastChar < widths.Length ? lastChar : widths.Length - 1;
                for (int i = start; i <= end && (long) i - firstChar < c.Length; i++)
                {
                    widths[i] = c[i - firstChar];
                }
            }
            encoding = PdfEncoding.FromCosObject(dictionary[PdfNames.Encoding]);
            LoadMetrics();
        }

        private void LoadMetrics()
        {
            PdfCosDictionary pdfCosDictionary = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                // A missing /FontName defaults to "/", so stripping the slash gives an empty name;
                // a missing /FontBBox becomes four zeros, each other metric defaults to 0, and
                // without a descriptor fontMetrics is not set here.
                string name = SyntaxHelper.UnescapeName(pdfCosDictionary.GetKeyValueAsString("/FontName", "/").Substring(1));
                PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.FontBBox] as PdfCosArray;
                if (pdfCosArray == null)
                {
                    pdfCosArray = new PdfCosArray(new[] {0.0, 0.00, 0.00, 0.00});
                }
                double ascent = pdfCosDictionary.GetKeyValueAsDouble("/Ascent", 0);
                double descent = pdfCosDictionary.GetKeyValueAsDouble("/Descent", 0);
                double leading = pdfCosDictionary.GetKeyValueAsDouble("/Leading", 0);
                double capHeight = pdfCosDictionary.GetKeyValueAsDouble("/CapHeight", 0);
                double xHeight = pdfCosDictionary.GetKeyValueAsDouble("/XHeight", 0);
                double stemV = pdfCosDictionary.GetKeyValueAsDouble("/StemV", 0);
                double stemH = pdfCosDictionary.GetKeyValueAsDouble("/StemH", 0);
                double avgWidth = pdfCosDictionary.GetKeyValueAsDouble("/AvgWidth", 0);
                double maxWidth = pdfCosDictionary.GetKeyValueAsDouble("/MaxWidth", 0);
                fontMetrics = new PdfFontMetrics(name, ascent, descent,  leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, pdfCosArray.ToDoubleArray());
            }
        }

        internal override double CapHeight
        {
            get
            {
                double capHeight = 750;
                PdfCosDictionary pdfCosDictionary = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                // Falls back from /CapHeight to /Ascent to 750 and scales from 1000-unit glyph
                // space by Size; /Ascent is read only when a descriptor exists, so Size 12 with
                // CapHeight 700 gives 8.4.
                capHeight = pdfCosDictionary != null ? pdfCosDictionary.GetKeyValueAsDouble("/CapHeight", -1d) : 750;
                if (capHeight < 0)
                {
                    capHeight = pdfCosDictionary.GetKeyValueAsDouble("/Ascent", -1d);
                    if (capHeight < 0)
                    {
                        capHeight = 750;
                    }
                }
                return Size*capHeight/1000;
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
                return true;
            }
        }

        internal override byte[] EncodeString(string text, bool force)
        {
            // Two-byte codes (a loaded Type0 font) go into a hex string, so no byte of them needs escaping.
            if (encoding is TwoByteEncoding)
            {
                return WinAnsiTableEncoding.Instance.GetBytes(StringHelper.ToHexString(encoding.GetBytes(text)));
            }

            // On the single-byte path the escaped text is wrapped in parentheses, and the whole
            // literal, delimiters included, goes through the font's encoding.
            text = "(" + EscapeString(text) + ")";
            return encoding.GetBytes(text);
        }

        internal override double GetCharWidth(char character)
        {
            // The WinAnsi byte, not the font's own encoding, selects the slot; the result is the
            // raw unscaled /Widths value, or 0 without a table, so 'A' gives widths[65].
            byte[] bytes = WinAnsiTableEncoding.Instance.GetBytes(character.ToString());
            double width = 0;
            if (widths != null && bytes[0] < widths.Length)
            {
                width = widths[bytes[0]];
            }
            return width;
        }
    }
}
