namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Specifies whether the optional content group is printed. Content is printed by default. In some cases content is needed only for on-screen rendering, in this case content will be not printed.
    /// </summary>
    public enum PdfOptionalContentGroupPrintState
    {
        /// <summary>
        /// PrintWhenVisible is 0, so it is the value an unset print state takes.
        /// </summary>
        PrintWhenVisible,
        AlwaysPrint,
        NeverPrint,
    }
}
