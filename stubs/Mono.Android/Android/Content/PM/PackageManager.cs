// Stand-in for Mono.Android (Android host): PackageManager of the one installed app, package info, shortcuts.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }

        /// <summary>
        /// Android also puts versionCodeMajor in the upper 32 bits of the long version code; here
        /// it is only VersionCode, so 7 gives 7.
        /// </summary>
        public long LongVersionCode => VersionCode;
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraFront = "android.hardware.camera.front";
        public const string FeatureSensorAccelerometer = "android.hardware.sensor.accelerometer";
        public const string FeatureSensorCompass = "android.hardware.sensor.compass";
        public const string FeatureSensorGyroscope = "android.hardware.sensor.gyroscope";
        public const string FeatureSensorProximity = "android.hardware.sensor.proximity";

        internal static readonly PackageManager Instance = new PackageManager();

        private PackageManager()
        {
        }

        /// <summary>The features this device claims (HostDevice.Features; a camera by default).</summary>
        public bool HasSystemFeature(string name) => HostDevice.Features.Contains(name);

        /// <summary>The app's own package: version from the manifest (android:versionName/versionCode), else the app assembly.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known here, and any other name throws
            // NameNotFoundException, where Android answers for every installed package; the flags
            // are ignored, so Activities and MetaData add nothing.
            if (packageName != HostDevice.PackageName)
                throw new NameNotFoundException(packageName);
            var version = HostDevice.AppAssembly?.GetName().Version ?? new Version(1, 0);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = HostDevice.ManifestValue("versionName") ?? HostDevice.AppAssembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? version.ToString(3),
                VersionCode = int.TryParse(HostDevice.ManifestValue("versionCode"), out var code) ? code : version.Major
            };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        /// <summary>An intent for the app's launcher activity; null for other packages.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var launcher = packageName == HostDevice.PackageName ? HostDevice.FindLauncherActivity() : null;
            if (launcher == null)
                return null;
            return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetClass(HostDevice.Application, launcher).SetFlags(Android.Content.ActivityFlags.NewTask);
        }

        /// <summary>The activity that would take the intent: an activity of this app, or the host ("another app") for an implicit intent.</summary>
        internal ComponentName ResolveActivityComponent(Intent intent)
        {
            if (intent.ComponentType != null)
                return intent.Component;
            return intent.Action == null ? null : new ComponentName("host", intent.Action);
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class ShortcutInfo : Java.Lang.Object
    {
    }

    public class ShortcutManager : Java.Lang.Object
    {
        internal static readonly ShortcutManager Instance = new ShortcutManager();

        public IList<ShortcutInfo> DynamicShortcuts { get; } = new List<ShortcutInfo>();

        public bool SetDynamicShortcuts(IList<ShortcutInfo> shortcutInfoList)
        {
            DynamicShortcuts.Clear();
            foreach (var s in shortcutInfoList)
                DynamicShortcuts.Add(s);
            // This always returns true, where Android returns false when the caller is
            // rate-limited.
            return true;
        }

        public void RemoveAllDynamicShortcuts() => DynamicShortcuts.Clear();
    }
}
