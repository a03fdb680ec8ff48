/*
 * Holds a file chosen through a picker: its metadata plus a URI whose bytes are opened through the
 * application's content resolver.
 */
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;

using System;
using System.IO;

using Uri = Android.Net.Uri;

namespace VelnoVel.Mobile.Core.Device
{
    public class FilePickerResult : DeviceTaskExecutionResult, IFilePickerResult
    {
        public string DisplayName { get; set; }

        public string Extension { get; set; }

        public string MimeType { get; set; }

        /// <summary>
        /// Path is null while FileUri is unset, whereas GetFileContentStream throws instead.
        /// </summary>
        public string Path => FileUri?.Path;

        public long Size { get; set; }

        public Stream GetFileContentStream()
        {
            if (FileUri == null)
                throw new InvalidOperationException("FileUri not set");

            return Android.App.Application.Context.ContentResolver.OpenInputStream(FileUri);
        }

        public Uri FileUri { get; set; }
    }
}
