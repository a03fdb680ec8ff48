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
        private double[] parentFont;

        internal PdfType1Font(PdfCosDictionary rootCancel)
        {
            FontDictionary = rootCancel;
            PdfCosArray pdfCosArray = rootCancel[PdfNames.Widths] as PdfCosArray;
            if (pdfCosArray != null)
            {
                double[] c = pdfCosArray.ToDoubleArray();
                int firstChar = rootCancel.GetKeyValueAsInt("/FirstChar", 0);
                int lastChar = rootCancel.GetKeyValueAsInt("/LastChar", 0xff);
                parentFont = new double[256];
                int start = firstChar < 0 ? 0 : firstChar;
                int end = lastChar < parentFont.Length ? lastChar : parentFont.Length - 1;
                for (int i = start; i <= end && (long) i - firstChar < c.Length; i++)
                {
                    parentFont[i] = c[i - firstChar];
                }
            }
            encoding = PdfEncoding.FromCosObject(rootCancel[PdfNames.Encoding]);
            UpdateServer();
        }

        private void UpdateServer()
        {
            PdfCosDictionary pdfCosDictionary = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (pdfCosDictionary != null)
            {
                string name = SyntaxHelper.IncreaseDrive(pdfCosDictionary.GetKeyValueAsString("/FontName", "/").Substring(1));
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
                double num = 750;
                PdfCosDictionary pdfCosDictionary = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                num = pdfCosDictionary != null ? pdfCosDictionary.GetKeyValueAsDouble("/CapHeight", -1d) : 750;
                if (num < 0)
                {
                    num = pdfCosDictionary.GetKeyValueAsDouble("/Ascent", -1d);
                    if (num < 0)
                    {
                        num = 750;
                    }
                }
                return Size*num/1000;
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

        internal override byte[] EncodeString(string rootCancel, bool userDataSet)
        {
            // Two-byte codes (a loaded Type0 font) go into a hex string, so no byte of them needs escaping.
            if (encoding is TwoByteEncoding)
            {
                System.Text.StringBuilder hex = new System.Text.StringBuilder("<");
                foreach (byte code in encoding.GetBytes(rootCancel))
                    hex.Append(code.ToString("X2"));
                return WinAnsiTableEncoding.ReplaceResource.GetBytes(hex.Append(">").ToString());
            }

            rootCancel = "(" + EscapeString(rootCancel) + ")";
            return encoding.GetBytes(rootCancel);
        }

        internal override double GetCharWidth(char rootCancel)
        {
            byte[] bytes = WinAnsiTableEncoding.ReplaceResource.GetBytes(rootCancel.ToString());
            double num = 0;
            if (parentFont != null && bytes[0] < parentFont.Length)
            {
                num = parentFont[bytes[0]];
            }
            return num;
        }
    }
}
