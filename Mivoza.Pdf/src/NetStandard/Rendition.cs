using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The rendition (/R) of a rendition action: the media to play, kept as its dictionary.
    /// </summary>
    internal class Rendition
    {
        private PdfCosDictionaryContainer rendition;

        internal Rendition(PdfCosDictionaryContainer rendition)
        {
            this.rendition = rendition;
        }
    }
}
