// Stand-in for Mono.Android (Android host): ContentResolver over file:// URIs and this app's FileProvider
// content:// URIs (content://<authority>/root/<absolute path>).
using System.IO;
using Android.Database;
using Android.OS;
using Android.Provider;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        private ContentResolver()
        {
        }

        /// <summary>The file a file:// or FileProvider content:// URI stands for.</summary>
        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "content")
            {
                var path = uri.Path;
                // Any authority is accepted and only the /root/ prefix is checked; Android looks
                // up the provider by authority.
                return path.StartsWith("/root/", System.StringComparison.Ordinal) ? path.Substring(5) : throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }

            return uri.Path;
        }

        public string GetType(Android.Net.Uri uri) =>
            Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(PathOf(uri)).TrimStart('.'));

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = PathOf(uri);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(path + " (No such file or directory)");
            return File.OpenRead(path);
        }

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(PathOf(uri));

        public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode) => new ParcelFileDescriptor(PathOf(uri));

        /// <summary>One row with the openable columns (display name, size) of the file.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = PathOf(uri);
            if (!File.Exists(path))
                return null;
            // Projection, selection and sort order are ignored, and both columns always come back.
            var cursor = new MatrixCursor(new[] { IOpenableColumns.DisplayName, IOpenableColumns.Size });
            cursor.AddRow(new object[] { Path.GetFileName(path), new FileInfo(path).Length });
            return cursor;
        }
    }
}
