/*
 * Kinds of color space, with Unknown at 0 as the default value.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfColorSpaceType
    {
        Unknown,
        Rgb,
        Cmyk,
        Gray,
        CalGray,
        CalRgb,
        Lab,
        IccBased,
        Indexed,
        Separation,
        DeviceN,
        Pattern
    }
}
