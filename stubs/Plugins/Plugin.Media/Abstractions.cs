// Stands in for Xam.Plugin.Media's Plugin.Media.Abstractions types (IMedia, MediaFile, options, PhotoSize).
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        /// <summary>Null when the user backs out without a photo.</summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        /// <summary>Null when the user backs out without picking.</summary>
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    /// <summary>The order is the stored int value of the app's ImageSize setting.</summary>
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>A new stream over the file at each call; the caller disposes it.</summary>
        public Stream GetStream() => File.OpenRead(Path);
    }
}
