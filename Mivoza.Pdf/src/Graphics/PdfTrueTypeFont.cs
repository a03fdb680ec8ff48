using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// A simple TrueType font given by its dictionary (widths, encoding and descriptor), as found
    /// in form resources; text is measured and encoded like a Type 1 font.
    /// </summary>
    public class PdfTrueTypeFont : PdfType1Font
    {
        private TrueTypeFontProgram fontProgram;

        internal PdfTrueTypeFont(PdfCosDictionary fontDictionary, bool embedded) : base(fontDictionary)
        {
        }

        /// <summary>
        /// The parsed font program, when the font was built from one.
        /// </summary>
        internal TrueTypeFontProgram FontProgram
        {
            get { return fontProgram; }
            set { fontProgram = value; }
        }

        /// <summary>
        /// Records the glyphs the text uses, for the embedded subset.
        /// </summary>
        internal override void RecordUsedGlyphs(string value)
        {
            if (fontProgram != null)
            {
                fontProgram.RecordUsedGlyphs(value);
            }
        }

        /// <summary>
        /// The font to draw text the encoding cannot hold: without a font program this font
        /// itself, whose encoding then stands in for the characters it lacks.
        /// </summary>
        internal PdfFont GetFallbackFont()
        {
            return this;
        }
    }
}
