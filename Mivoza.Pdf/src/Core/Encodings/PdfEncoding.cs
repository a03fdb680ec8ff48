/*
 * Chooses and applies text encodings for PDF fonts. FromName maps an encoding name to a table.
 * FromCosObject accepts either a name or a dictionary holding a base encoding name plus a
 * Differences array that overrides single codes. The base class methods return neutral values, and
 * the single-byte and two-byte subclasses override them. Every unknown or missing name falls back
 * to a new WinAnsi table.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Encodings
{
    public class PdfEncoding
    {
        #region variables        

        #endregion

        #region constructors 

        public PdfEncoding()
        {

        }

        #endregion

        #region methods       

        internal virtual void AddDifference(int code, string text)
        {
        }

        /// <summary>
        /// Names carry their leading slash. Anything not listed, including null, keeps WinAnsi.
        /// Each call creates a new instance, so differences applied to the result stay with that
        /// caller.
        /// </summary>
        internal static PdfEncoding FromName(string name)
        {
            PdfEncoding encoding = new WinAnsiTableEncoding();
            switch (name)
            {
                case "/WinAnsiEncoding":
                    break;
                case "/MacRomanEncoding":
                    encoding = new MacRomanTableEncoding();
                    break;
                case "/Identity-H":
                case "/UniJIS-UCS2-H":
                case "/UniJIS-UTF16-H":
                case "/UniKS-UCS2-H":
                case "/UniKS-UTF16-H":
                case "/UniCNS-UCS2-H":
                case "/UniCNS-UTF16-H":
                case "/UniGB-UCS2-H":
                case "/UniGB-UTF16-H":
                    encoding = new TwoByteEncoding();
                    break;
            }
            return encoding;
        }

        /// <summary>
        /// A null object or one of another type falls through both branches and gets WinAnsi. The
        /// base encoding is chosen before Differences are applied, whatever their order in the
        /// dictionary.
        /// </summary>
        internal static PdfEncoding FromCosObject(PdfCosObject encodingObject)
        {
            PdfEncoding encoding = new WinAnsiTableEncoding();
            var encodingName = encodingObject as PdfCosName;
            if (encodingName != null)
            {
                encoding = PdfEncoding.FromName(encodingName.Value);
            }
            else
            {
                var dictionary = encodingObject as PdfCosDictionary;
                if (dictionary != null)
                {
                    encodingName = dictionary[PdfNames.BaseEncoding] as PdfCosName;
                    if (encodingName != null)
                    {
                        encoding = PdfEncoding.FromName(encodingName.Value);
                    }
                    var differences = dictionary[PdfNames.Differences] as PdfCosArray;
                    if (differences != null)
                    {
                        // Codes start at 0 until a number is seen. A number resets the code, and
                        // each name maps to the current code and then moves it on by one. For
                        // example, [32 /space /A 65 /B] maps 32, 33 and 65.
                        var startCode = 0;
                        for (int index = 0;  index < differences.Length;  index++)
                        {
                            var startCodeNumber = differences[index] as PdfCosNumber;
                            if (startCodeNumber != null)
                            {
                                startCode = (int)startCodeNumber.Value;
                            }
                            var glypthName = differences[index] as PdfCosName;
                            if (glypthName != null)
                            {
                                // A bare slash has nothing to look up and is skipped, but it still
                                // uses up a code.
                                if (glypthName.Value.Length > 1)
                                {
                                    // Substring(1) drops the leading slash before the lookup, and
                                    // the result is cast to a single char.
                                    var glypthChar = (char)PdfAdobeGlyphList.LookupGlyphCode(glypthName.Value.Substring(1));                                   
                                    encoding.AddDifference(startCode, glypthChar.ToString());
                                }
                                startCode++;
                            }
                        }
                    }
                }
            }
            return encoding;
        }

        internal virtual int GetCode(char ch)
        {
            return (-1);
        }

        internal virtual char[] GetChars(int code)
        {
            return null;
        }

        internal virtual byte[] GetBytes(string text)
        {
            return null;
        }

        internal virtual int GetBytes(string text, byte[] buffer)
        {
            return 0;
        }

        internal string GetString(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            return this.GetString(data, 0, data.Length);
        }

        internal virtual string GetString(byte[] data, int offset, int count)
        {
            return null;
        }

        internal virtual bool CanEncode(string text)
        {
            return true;
        }

        /// <summary>
        /// Builds a fresh WinAnsi table, so differences applied to any other instance do not affect
        /// this check. Null and empty text give false.
        /// </summary>
        internal static bool HasCharsOutsideWinAnsi(string text)
        {
            if (text == null)
            {
                return false;
            }
            var encoding = new WinAnsiTableEncoding();
            int index = 0;

            var textLength = text.Length;
            while (index < textLength)
            {
                if (encoding.GetCode(text[index]) == (-1))
                {
                    return true;
                }
                ++index;
            }
            return false;
        }

        #endregion
    }
}
