using Android.App;
using MvvmCross.Platforms.Android;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core
{
    /// <summary>
    /// Android registrations the core platform rests on: UI dispatcher, settings, file system, timers, package and
    /// device information, file picking and viewing, native colour and visibility, and the top-activity monitor.
    /// </summary>
    public class IoCPlatformModule : IoCModuleBase
    {
        protected override void Load(IDependencyContainerBuilder builder)
        {
            builder.RegisterSingleton<IDispatchOnUIThread, DispatcherAdapter>();
            builder.RegisterSingleton<ISettingsStore, SharedPreferencesSettingsStore>();
            builder.RegisterSingleton<IFileSystem, FileSystem>();
            builder.RegisterSingleton<ITimerFactory, TimerFactory>();
            builder.RegisterSingleton<ICountdownTimer, CountdownTimer>();
            builder.RegisterSingleton<IPackageInfo, PackageInfo>();
            builder.RegisterSingleton<IAndroidPackageManager, AndroidPackageManager>();

            builder.RegisterSingleton<IDeviceInfo, DeviceInfo>();
            builder.RegisterSingleton<IDeviceLog, DeviceLog>();
            builder.Register<IFilePickerTask, FilePicker>();
            builder.Register<IFileViewerTask, FileViewer>();

            builder.RegisterSingleton<IMxpNativeColor, MxpNativeColor>();
            builder.RegisterSingleton<IMxpNativeVisibility, MxpNativeVisibility>();

            // The application tracks the top activity itself when it can; otherwise a monitor is hooked to its
            // activity lifecycle here.
            var monitor = Application.Context as IMxpActivityMonitor;
            if (monitor == null)
            {
                var activityMonitor = new MxpActivityMonitor(null);
                ((Application)Application.Context).RegisterActivityLifecycleCallbacks(activityMonitor);
                monitor = activityMonitor;
            }

            builder.RegisterSingletonInstance(monitor);
            if (monitor is IMvxAndroidCurrentTopActivity topActivity)
                builder.RegisterSingletonInstance(topActivity);
        }
    }
}
