using System;

namespace VelnoVel.Mobile.WorkManager.Extensions
{
    public static class FileNameExtensions
    {
        /// <summary>
        /// Gives the file name ending in the extension (compared ignoring case), adding it when missing.
        /// </summary>
        public static string FileNameExtension(this string fileName, string extension)
        {
            return fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? fileName : fileName + extension;
        }
    }
}
