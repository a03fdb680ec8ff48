/*
 * Result of opening a file in another app: its URI, whether its size changed, and a
 * content-resolver stream that throws when FileUri is unset.
 */
using Android.Net;
using System;
using System.IO;

using Uri = Android.Net.Uri;

namespace VelnoVel.Mobile.Core.Device
{
    public class FileViewerResult : DeviceTaskExecutionResult, IFileViewerResult
    {
        public bool Modified { get; set; }

        public string Path => FileUri?.Path;

        public Stream GetFileContentStream()
        {
            if (FileUri == null)
                throw new InvalidOperationException("FileUri not set");

            return Android.App.Application.Context.ContentResolver.OpenInputStream(FileUri);
        }

        public Uri FileUri { get; set; }
    }
}
