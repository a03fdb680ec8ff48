using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The rendition (/R) of a rendition action: the media to play, kept as its dictionary.
    /// </summary>
    internal class ContextEventArgs
    {
        private PdfCosDictionaryContainer rendition;

        internal ContextEventArgs(PdfCosDictionaryContainer rendition)
        {
            this.rendition = rendition;
        }
    }
}
