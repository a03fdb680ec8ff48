// Stand-in for Mono.Android (Android host): Context and ContextWrapper. Every context of this device shares the
// host's application, resources, services and data folder (HostDevice.DataDir).
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string ShortcutService = "shortcut";
        public const string VibratorService = "vibrator";
        public const string WindowService = "window";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context ApplicationContext => HostDevice.Application ?? this;

        public virtual string PackageName => HostDevice.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual Resources Resources => Resources.System;

        public virtual AssetManager Assets => AssetManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Resources.Theme Theme { get; } = new Resources.Theme();

        public virtual Looper MainLooper => Looper.MainLooper;

        public virtual Java.IO.File FilesDir => new Java.IO.File(HostDevice.Folder("files"));

        public virtual Java.IO.File CacheDir => new Java.IO.File(HostDevice.Folder("cache"));

        public virtual Java.IO.File ExternalCacheDir => new Java.IO.File(HostDevice.Folder(Path.Combine("external", "Android", "data", PackageName, "cache")));

        public virtual Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(HostDevice.Folder(Path.Combine("external", "Android", "data", PackageName, "files", type ?? string.Empty)));

        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(HostDevice.Folder("databases"), name));

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            AlarmService => AlarmManager.Instance,
            NotificationService => NotificationManager.Instance,
            InputMethodService => Android.Views.InputMethods.InputMethodManager.Instance,
            LayoutInflaterService => LayoutInflater.From(this),
            WindowService => WindowManagerImpl.Instance,
            VibratorService => HostDevice.Vibrator,
            ShortcutService => ShortcutManager.Instance,
            ActivityService => ActivityManager.Instance,
            _ => null
        };

        public virtual string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public int GetColor(int id) => Resources.GetColor(id);

        /// <summary>Reads styleable attributes from the view's XML, then its default style (a theme attribute naming a style), then the theme.</summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
        {
            string style = null;
            if (defStyleAttr != 0 && ResourceTable.TryGetName(defStyleAttr, out _, out var attrName, out _))
                style = ResourceTable.ThemeAttribute(attrName);
            if (style == null && defStyleRes != 0 && ResourceTable.TryGetName(defStyleRes, out _, out var styleName, out _))
                style = styleName;
            return new TypedArray(Resources, set, attrs, style);
        }

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(Resources, null, attrs, null);

        public virtual void StartActivity(Intent intent) => HostDevice.ActivityManagerImpl.Start(this, intent, -1, null);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service) => HostDevice.StartService(service);

        public virtual void SendBroadcast(Intent intent) => HostDevice.SendBroadcast(this, intent);

        /// <summary>Registers a receiver for the filter's actions; returns the last sticky broadcast (battery state) matching it.</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => HostDevice.RegisterReceiver(receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => HostDevice.UnregisterReceiver(receiver);

        /// <summary>
        /// Every permission is reported as granted here; Android checks what the app was actually
        /// granted.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    /// <summary>
    /// Unlike Android's ContextWrapper, this class forwards no call to BaseContext: every member
    /// still runs the shared Context code above.
    /// </summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context BaseContext { get; private set; }

        protected void AttachBaseContext(Context @base) => BaseContext = @base;
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        /// <summary>
        /// A null context falls back to the host package name here, where Android would throw.
        /// </summary>
        public ComponentName(Context context, Type type) : this(context?.PackageName ?? HostDevice.PackageName, Java.Lang.Class.FromType(type).Name)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public string FlattenToString() => PackageName + "/" + ClassName;

        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }
}
