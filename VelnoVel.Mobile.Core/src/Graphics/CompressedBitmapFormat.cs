/*
 * Encoding choices, PNG or JPEG, passed to IBitmap.Save when writing to a stream.
 */
namespace VelnoVel.Mobile.Core.Graphics
{
    public enum CompressedBitmapFormat
    {
        Png,
        Jpeg
    }
}
