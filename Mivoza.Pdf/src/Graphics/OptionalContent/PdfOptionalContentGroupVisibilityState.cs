namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Specifies whether the optional content group is visible. Content is visible by default. In some cases content is needed only for printing, in this case content will be not visible.
    /// </summary>
    public enum PdfOptionalContentGroupVisibilityState
    {
        /// <summary>
        /// VisibleWhenOn is 0, so it is the value an unset visibility state takes.
        /// </summary>
        VisibleWhenOn,
        AlwaysVisible,
        NeverVisible,
    }
}
