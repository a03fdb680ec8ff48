/*
 * Fills a FilePickerResult with extension, MIME type, display name and size for an Android Uri, on
 * a background task. Content-scheme URIs are queried through the ContentResolver, while other
 * schemes get their MIME type from the path extension and their size from a read-only file
 * descriptor. The extension is finally re-derived from the MIME type in both cases.
 */
namespace VelnoVel.Mobile.Core.Device
{
	using System.Threading.Tasks;
	using Android.App;
	using Android.Content;
	using Android.Database;
	using Android.Net;
	using Android.OS;
	using Android.Provider;
	using Android.Webkit;
    using System.IO;
	using static VelnoVel.Mobile.Core.Mxp;
	using System;
	using VelnoVel.Core;

	/// <summary>
	/// File extensions.
	/// </summary>
	public static class FileExtensions
    {

        /// <summary>
        /// Resolves the metadata for the file.
        /// </summary>
        /// <returns>The file uri metadata async.</returns>
        /// <param name="uri">File Uri.</param>
        public static async Task<FilePickerResult> ResolveFileUriMetadataAsync(this Android.Net.Uri uri)
        {
			// FileUri must be set before resolving, because every metadata lookup reads it.
			var result = new FilePickerResult { FileUri = uri };
			await ResolveFileMetadataAsync(result);
			return result;
        }

		public static Task ResolveFileMetadataAsync(this FilePickerResult result)
		{
			// The work runs on the task scheduler, so the fields are set only once the returned
			// task completes; exceptions surface when it is awaited.
			return Task.Factory.StartNew(() =>
			{
				// This path-based extension is used only to look up the MIME type for non-content
				// URIs; it is overwritten at the end.
				result.Extension = System.IO.Path.GetExtension(result.Path)?.TrimStart('.');
				if (result.FileUri.Scheme == "content")
				{
					ContentResolver resolver = Application.Context.ContentResolver;
					result.MimeType = resolver.GetType(result.FileUri);
					using (ICursor metaCursor = resolver.Query(result.FileUri, null, null, null, null))
					{
						// nameIndex holds the index of the size column, which is read into Size
						// below.
						int nameIndex = metaCursor.GetColumnIndex(IOpenableColumns.Size);
						int displayNameIndex = metaCursor.GetColumnIndex(IOpenableColumns.DisplayName);
						// Only the first row of the query is read.
						metaCursor.MoveToFirst();
						result.DisplayName = metaCursor.GetString(displayNameIndex);
						result.Size = metaCursor.GetInt(nameIndex);
					}
				}
				else
				{
					MimeTypeMap mimeTypeMap = MimeTypeMap.Singleton;
					result.MimeType = mimeTypeMap.GetMimeTypeFromExtension(result.Extension);
					result.DisplayName = result.FileUri.LastPathSegment;
					using (ParcelFileDescriptor desc = Application.Context.ContentResolver.OpenFileDescriptor(result.FileUri, "r"))
					{
						result.Size = desc.StatSize;
					}
				}
				// The final extension comes from the MIME type, so a null MIME type leaves it
				// without a mapped value.
				result.Extension = MimeTypeMap.Singleton.GetExtensionFromMimeType(result.MimeType);
				Logger.Debug("Mxp: File Info: Name={0}, Size={1}, MimeType={2}, Extension={3}", result.DisplayName, result.Size, result.MimeType, result.Extension);
			});
		}
	}
}
