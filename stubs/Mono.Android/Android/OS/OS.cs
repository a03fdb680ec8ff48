// Stand-in for Mono.Android (Android host): Android.OS device facts (Build, battery, vibrator, file descriptors, storage).
using System;
using System.IO;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30
    }

    public static class Build
    {
        public static string Model => "Stand-in";

        public static string Manufacturer => "Host";

        public static string Product => "standin";

        public static string Hardware => System.Environment.MachineName;

        public static class VERSION
        {
            /// <summary>
            /// Fixed at R on any host, as the build strings above are fixed; on a device these
            /// report the actual build.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;

            public static string Release => "11";
        }
    }

    public static class BatteryManager
    {
        public const string ExtraPlugged = "plugged";
    }

    public enum BatteryPlugged
    {
        Ac = 1,
        Usb = 2,
        Wireless = 4
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;

        private VibrationEffect(long milliseconds)
        {
            Milliseconds = milliseconds;
        }

        public long Milliseconds { get; }

        /// <summary>
        /// The amplitude is ignored and nothing is checked; Android throws for a non-positive
        /// duration or for an amplitude outside 1 to 255 other than DefaultAmplitude.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect(milliseconds);
    }

    /// <summary>The device vibrator: each vibration is counted in HostDevice.Vibrations.</summary>
    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => true;

        public void Vibrate(VibrationEffect effect) => Android.App.HostDevice.Vibrations++;

        public void Vibrate(long milliseconds) => Android.App.HostDevice.Vibrations++;

        public void Cancel()
        {
        }
    }

    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(string path)
        {
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(path + " (No such file or directory)");
            FileDescriptor = new Java.IO.FileDescriptor(path);
            StatSize = new FileInfo(path).Length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StatSize { get; }

        public void Close() => Dispose();
    }

    /// <summary>Shared storage: a folder "external" inside the host's data folder.</summary>
    public static class Environment
    {
        public const string MediaMounted = "mounted";

        public static string DirectoryDocuments => "Documents";

        public static string DirectoryDownloads => "Download";

        public static string DirectoryPictures => "Pictures";

        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Android.App.HostDevice.Folder("external"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Android.App.HostDevice.Folder(Path.Combine("external", type)));
    }
}
