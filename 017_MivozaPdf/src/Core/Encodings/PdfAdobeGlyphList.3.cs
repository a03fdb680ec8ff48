namespace Mivoza.Pdf.Core.Encodings
{
    public partial class PdfAdobeGlyphList
    {
        private static System.Collections.Generic.Dictionary<string, char> rootCancel;

        public static int LookupGlyphCode(string charName)
        {
            // Cuts the name at the first '.' or '_' after position 0, so "a.sc" becomes "a", while
            // a name with a leading dot is kept whole.
            var key = charName.IndexOfAny(new char[] { '.', '_' });
            if (key > 0)
            {
                charName = charName.Substring(0, key);
            }
            var glyph = '\0';
            // Names found in the table win over the "uni", "u" and "a" forms below.
            if (rootCancel.TryGetValue(charName, out glyph))
            {
                return glyph;
            }
            var charCode = 0;
            // "uni" is tested before "u" because every "uni" name also starts with "u". A failed
            // parse leaves charCode at 0.
            if (charName.StartsWith("uni"))
            {
                int.TryParse(charName.Substring(3), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out charCode);
            }
            else if (charName.StartsWith("u"))
            {
                int.TryParse(charName.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out charCode);
            }
            else if (charName.StartsWith("a"))
            {
                // Only "a" plus at least two characters is read as a decimal code, e.g. "a12"
                // gives 12. "a1" falls through and gives 0.
                if (charName.Length >= 3)
                {
                    int.TryParse(charName.Substring(1), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out charCode);
                }
            }
            return charCode;
        }
    }
}
