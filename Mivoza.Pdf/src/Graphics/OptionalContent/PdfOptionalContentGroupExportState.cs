namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Specifies whether the optional content group is exported. Content is exported by default. In some cases content is needed only to render page fresh or reflow page, in this case content can be not exported.
    /// </summary>
    public enum PdfOptionalContentGroupExportState
    {
        /// <summary>
        /// ExportWhenVisible is 0, so it is the value an unset export state takes.
        /// </summary>
        ExportWhenVisible,
        AlwaysExport,
        NeverExport,
    }
}
