using Android.Graphics;

namespace VelnoVel.Mobile.Core.Graphics
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Decodes the image bytes (PNG, JPEG ...); null when they are not an image.
        /// </summary>
        public static Bitmap ToBitmap(this byte[] bytes)
        {
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }
    }
}
