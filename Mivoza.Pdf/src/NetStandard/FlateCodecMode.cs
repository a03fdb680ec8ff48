/*
 * Direction of a Flate codec run: Compress is 0, Decompress 1.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum FlateCodecMode
    {
        Compress,
        Decompress,
    }
}
