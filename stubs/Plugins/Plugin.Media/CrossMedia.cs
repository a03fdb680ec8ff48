// Stands in for Xam.Plugin.Media's CrossMedia: the camera "photographs" and the gallery "picks" files the host names.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly object Gate = new object();
        private static string _nextPhotoPath;
        private static string _nextPickedPhotoPath;

        /// <summary>The device's media service; a host or test may put its own in.</summary>
        public static IMedia Current { get; set; } = new MediaImplementation();

        /// <summary>File the camera sees at the next TakePhotoAsync, which takes it. Null: the user backs out.</summary>
        public static string NextPhotoPath
        {
            get { lock (Gate) return _nextPhotoPath; }
            set { lock (Gate) _nextPhotoPath = value; }
        }

        /// <summary>File the user picks at the next PickPhotoAsync, which takes it. Null: the user backs out.</summary>
        public static string NextPickedPhotoPath
        {
            get { lock (Gate) return _nextPickedPhotoPath; }
            set { lock (Gate) _nextPickedPhotoPath = value; }
        }

        /// <summary>Folder photos are stored under, as the app's Pictures folder on the phone.</summary>
        public static string PicturesFolder { get; set; } = Path.Combine(Path.GetTempPath(), "Pictures");

        internal static string Take(ref string slot)
        {
            // Each file the host sets serves one call, as a photo is shot or picked once.
            lock (Gate)
            {
                var path = slot;
                slot = null;
                return path;
            }
        }

        private class MediaImplementation : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public bool IsPickPhotoSupported => true;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var source = Take(ref _nextPhotoPath);
                if (source == null)
                {
                    return Task.FromResult<MediaFile>(null);
                }

                // Stored as Pictures/<Directory>/<Name>; a name already there gets _1, _2, ... as on the phone.
                var folder = Path.Combine(PicturesFolder, options?.Directory ?? string.Empty);
                Directory.CreateDirectory(folder);
                var name = string.IsNullOrEmpty(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg" : Path.GetFileName(options.Name);
                var target = Path.Combine(folder, name);
                for (int i = 1; File.Exists(target); i++)
                {
                    target = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name));
                }

                File.Copy(source, target);
                return Task.FromResult(new MediaFile(target));
            }

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var source = Take(ref _nextPickedPhotoPath);
                return Task.FromResult(source == null ? null : new MediaFile(source));
            }
        }
    }
}
