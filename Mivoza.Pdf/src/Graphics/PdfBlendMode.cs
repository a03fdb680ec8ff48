/*
 * Blend modes for compositing new content onto what lies beneath.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfBlendMode
    {
        /// <summary>
        /// None is -1, so Normal is 0 and Luminosity is 16.
        /// </summary>
        None = -1,
        Normal,
        Multiply,
        Screen,
        Overlay,
        Darken,
        Lighten,
        ColorDodge,
        ColorBurn,
        HardLight,
        SoftLight,
        Difference,
        Exclusion,
        Hue,
        Saturation,
        Color,
        Luminosity
    }
}
