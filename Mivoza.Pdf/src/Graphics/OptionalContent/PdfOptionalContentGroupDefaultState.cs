namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Specifies whether the optional content group is (is default state) visible (<see cref="PdfOptionalContentGroupDefaultState.On"/> or not visible <see cref="PdfOptionalContentGroupDefaultState.Off"/>.
    /// </summary>
    public enum PdfOptionalContentGroupDefaultState
    {
        /// <summary>
        /// On is 0, so an unset default state reads as visible. None is last, at 2.
        /// </summary>
        On,
        Off,
        None,
    }
}
