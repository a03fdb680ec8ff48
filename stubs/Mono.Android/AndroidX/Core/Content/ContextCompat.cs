// Stand-in for AndroidX.Core (Android host): ContextCompat and FileProvider (content://<authority>/root/<path>,
// which the ContentResolver maps back to the file).
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        /// <summary>
        /// Returns only the one directory from GetExternalFilesDir. On Android there is one entry
        /// per storage volume.
        /// </summary>
        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => new[] { context.GetExternalFilesDir(type) };
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/root" + new System.Uri(file.AbsolutePath).AbsolutePath);
    }
}
