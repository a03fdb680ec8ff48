// Stand-in for Mono.Android (Android host): HostDevice, the small API through which a host program (or a test)
// plays the device: it creates the Application, starts the launcher activity, pumps the main looper, delivers a
// user's taps, typing and back presses, and lists what the app showed (toasts, snackbars, dialogs, notifications,
// alarms, intents for other apps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public static class HostDevice
    {
        private static string _dataDir;
        private static XElement _manifest;
        private static bool _manifestRead;

        /// <summary>
        /// The app's data folder (files, cache, databases, shared_prefs, external). Set it before Launch; by default the
        /// environment variable ANDROID_DATA_DIR, else ./android-data.
        /// </summary>
        public static string DataDir
        {
            get => _dataDir ??= Path.GetFullPath(System.Environment.GetEnvironmentVariable("ANDROID_DATA_DIR") ?? "android-data");
            set => _dataDir = value == null ? null : Path.GetFullPath(value);
        }

        /// <summary>Where Android.Util.Log lines go (none by default).</summary>
        public static TextWriter LogWriter { get; set; }

        /// <summary>System features the device claims (PackageManager.HasSystemFeature).</summary>
        public static HashSet<string> Features { get; } = new HashSet<string> { Android.Content.PM.PackageManager.FeatureCamera };

        /// <summary>The answer to runtime permission requests.</summary>
        public static bool GrantPermissions { get; set; } = true;

        /// <summary>The battery-changed sticky broadcast's "plugged" value (0 = on battery).</summary>
        public static int BatteryPlugged { get; set; } = (int)Android.OS.BatteryPlugged.Ac;

        public static Assembly AppAssembly { get; private set; }

        public static Application Application { get; private set; }

        public static string PackageName =>
            (string)Manifest?.Attribute("package") ?? AppAssembly?.GetName().Name.ToLowerInvariant() ?? "app";

        /// <summary>The application theme's style name (from [Application(Theme = "@style/...")]).</summary>
        public static string ThemeName { get; private set; }

        public static List<Android.Widget.Toast> Toasts { get; } = new List<Android.Widget.Toast>();

        public static List<Google.Android.Material.Snackbar.Snackbar> Snackbars { get; } = new List<Google.Android.Material.Snackbar.Snackbar>();

        /// <summary>Every dialog shown, in order (IsShowing tells which are still up).</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>The notifications posted and not cancelled, by id.</summary>
        public static Dictionary<int, Notification> Notifications { get; } = new Dictionary<int, Notification>();

        public static List<Alarm> Alarms { get; } = new List<Alarm>();

        /// <summary>Intents for other apps (camera, file viewers, settings ...), in order.</summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        public static int Vibrations { get; internal set; }

        /// <summary>The loudness (0..32767) of what the microphone hears while MediaRecorder records (0 = silence).</summary>
        public static int MicrophoneLevel { get; set; }

        internal static Vibrator Vibrator { get; } = new Vibrator();

        internal static ActivityStack ActivityManagerImpl { get; } = new ActivityStack();

        /// <summary>The activities of the task, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => ActivityManagerImpl.Activities;

        /// <summary>The activity on top (the one the user sees), or null.</summary>
        public static Activity TopActivity => ActivityManagerImpl.Top;

        /// <summary>The dialog on top, if one is showing.</summary>
        public static Dialog TopDialog
        {
            get
            {
                lock (Dialogs)
                    return Dialogs.LastOrDefault(d => d.IsShowing);
            }
        }

        /// <summary>True while an intent started for a result by another app waits for AnswerActivityResult.</summary>
        public static bool AwaitingActivityResult => ActivityManagerImpl.PendingExternal != null;

        /// <summary>
        /// Starts the app: makes the calling thread the main thread, creates the Application subclass of the assembly
        /// (the manifest's application class, else its [Application] class), updates the library resource ids and runs OnCreate.
        /// </summary>
        public static Application Launch(Assembly appAssembly) => Launch(appAssembly, null);

        /// <summary>Starts the app with the given Application class (its assembly is the app's).</summary>
        public static Application Launch(Type applicationType) => Launch(applicationType.Assembly, applicationType);

        private static Application Launch(Assembly appAssembly, Type applicationType)
        {
            if (Application != null)
                throw new InvalidOperationException("The application is already running.");
            AppAssembly = appAssembly;
            ResourceTable.ApplicationAssembly = appAssembly;
            ResourceTable.Reset();
            Directory.CreateDirectory(DataDir);
            Looper.PrepareMainLooper();
            var context = new LooperSynchronizationContext(Looper.MainLooper);
            Application.SynchronizationContext = context;
            SynchronizationContext.SetSynchronizationContext(context);
            var appType = applicationType
                          ?? ManifestType(Manifest?.Element("application"))
                          ?? appAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ApplicationAttribute>() != null)
                          ?? appAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract)
                          ?? typeof(Application);
            var theme = appType.GetCustomAttribute<ApplicationAttribute>()?.Theme ?? (string)Manifest?.Element("application")?.Attribute(XName.Get("theme", ResourceTable.AndroidNs));
            if (theme != null && ResourceTable.TryParseReference(theme, out _, out var themeName, out _))
                ThemeName = themeName;
            var app = (Application)Create(appType);
            Application = app;
            ResourceIdManager.UpdateIdValues();
            AndroidEnvironment.Run(app.OnCreate);
            return app;
        }

        /// <summary>
        /// Stops the app (its activities are destroyed, services stopped) and forgets it and all that was recorded, so that
        /// Launch can start an app again (e.g. in the next test).
        /// </summary>
        public static void Shutdown()
        {
            foreach (var activity in Activities.Reverse())
                AndroidEnvironment.Run(() => ActivityManagerImpl.DestroyNow(activity));
            foreach (var service in RunningServices.Values.ToList())
                StopService(service);
            lock (Receivers)
                Receivers.Clear();
            Application = null;
            AppAssembly = null;
            ThemeName = null;
            _manifest = null;
            _manifestRead = false;
            Vibrations = 0;
            foreach (var list in new System.Collections.IList[] { Toasts, Snackbars, Dialogs, Alarms, StartedIntents })
                lock (list)
                    list.Clear();
            lock (Notifications)
                Notifications.Clear();
            Looper.MainLooper?.Remove(_ => true);
            ResourceIdManager.Reset();
            ResourceTable.Reset();
            ResourceTable.ApplicationAssembly = null;
        }

        /// <summary>Starts the launcher activity (the [Activity(MainLauncher = true)] or MAIN/LAUNCHER one) and runs what is due.</summary>
        public static Activity StartLauncherActivity()
        {
            var intent = Application.PackageManager.GetLaunchIntentForPackage(PackageName)
                         ?? throw new InvalidOperationException("The app has no launcher activity.");
            return StartActivity(intent);
        }

        /// <summary>Starts an activity as another app would (a new task entry), runs what is due and returns the top activity.</summary>
        public static Activity StartActivity(Intent intent)
        {
            ActivityManagerImpl.Start(Application, intent, -1, null);
            RunPending();
            return TopActivity;
        }

        /// <summary>
        /// Runs the work queued for the main thread: all that is due, then whatever arrives while the queue has not been
        /// quiet for quietMillis (background work posting back). Call it on the thread that called Launch.
        /// </summary>
        public static int RunPending(int quietMillis = 0) => Looper.MainLooper?.RunPending(quietMillis) ?? 0;

        /// <summary>
        /// The back key: answers a pending request of another app with Canceled, else goes to the dialog on top, else closes
        /// the action mode or the expanded action view, else to the activity (OnKeyDown/OnKeyUp, by default OnBackPressed).
        /// </summary>
        public static void Back()
        {
            if (AwaitingActivityResult)
            {
                AnswerActivityResult(Result.Canceled, null);
                return;
            }

            if (TopDialog is { } dialog)
            {
                AndroidEnvironment.Run(dialog.OnBackPressed);
                RunPending();
                return;
            }

            var activity = TopActivity;
            if (activity == null)
                return;
            AndroidEnvironment.Run(() =>
            {
                if (activity.CurrentActionMode != null)
                    activity.CurrentActionMode.Finish();
                else if (activity.OptionsMenu is Menu menu && menu.Items.FirstOrDefault(i => i.IsActionViewExpanded) is { } expanded)
                    expanded.CollapseActionView();
                else
                    activity.DispatchBackKey();
            });
            RunPending();
        }

        /// <summary>
        /// A tap on the view: ancestors may intercept the touch (OnInterceptTouchEvent), Touch listeners may consume it, else
        /// an enabled clickable view is clicked. Returns false for a view that is not shown.
        /// </summary>
        public static bool Tap(View view)
        {
            if (!view.IsShown)
                return false;
            var handled = false;
            AndroidEnvironment.Run(() => handled = Touch(view, MotionEventActions.Down) | Touch(view, MotionEventActions.Up));
            RunPending();
            return handled;
        }

        /// <summary>A user's typing into a text field: it takes focus and its text becomes the given text.</summary>
        public static void TypeText(Android.Widget.TextView view, string text)
        {
            AndroidEnvironment.Run(() =>
            {
                view.RequestFocus();
                Android.Views.InputMethods.InputMethodManager.Instance.ShowSoftInput(view, Android.Views.InputMethods.ShowFlags.Implicit);
                view.Text = text;
                (view as Android.Widget.EditText)?.SetSelection(view.Length());
            });
            RunPending();
        }

        /// <summary>
        /// Chooses a menu item by id: in the action mode's menu if one is open, else the top activity's options menu.
        /// android.R.id.home is the Up/drawer button: the support toolbar's navigation button when it has a handler (a
        /// drawer toggle), else the Home item given to the activity. Returns false if nothing took the item.
        /// </summary>
        public static bool SelectMenuItem(int itemId)
        {
            var activity = TopActivity;
            if (activity == null)
                return false;
            var done = false;
            AndroidEnvironment.Run(() =>
            {
                if (activity.CurrentActionMode?.Menu.FindItem(itemId) != null)
                    done = activity.CurrentActionMode.Menu.PerformIdentifierAction(itemId, MenuPerformFlags.None);
                else if (itemId == Android.Resource.Id.Home && (activity as AndroidX.AppCompat.App.AppCompatActivity)?.SupportToolbar is { HasNavigationHandler: true } toolbar)
                {
                    toolbar.PerformNavigationClick();
                    done = true;
                }
                else if (itemId == Android.Resource.Id.Home)
                    done = activity.OnMenuItemSelected(new Menu(activity).Add(0, itemId, 0, null));
                else
                {
                    if (activity.OptionsMenu == null)
                        activity.BuildOptionsMenu();
                    done = activity.OptionsMenuShown && activity.OptionsMenu.PerformIdentifierAction(itemId, MenuPerformFlags.None);
                }
            });
            RunPending();
            return done;
        }

        /// <summary>Answers the intent another app was asked for a result (picked file, photo ...): the caller gets OnActivityResult.</summary>
        public static void AnswerActivityResult(Result resultCode, Intent data)
        {
            ActivityManagerImpl.AnswerExternal(resultCode, data);
            RunPending();
        }

        /// <summary>Fires an alarm now: its pending intent is sent (a one-off alarm is then removed, a repeating one set again an interval on).</summary>
        public static void FireAlarm(Alarm alarm)
        {
            lock (Alarms)
            {
                Alarms.Remove(alarm);
                if (alarm.IntervalMillis > 0)
                    Alarms.Add(new Alarm(alarm.Type, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + alarm.IntervalMillis, alarm.IntervalMillis, alarm.Operation));
            }
            AndroidEnvironment.Run(alarm.Operation.Send);
            RunPending();
        }

        /// <summary>Fires the alarms whose (wall-clock) time has come, as the device's alarm service does.</summary>
        public static void FireDueAlarms()
        {
            Alarm[] due;
            lock (Alarms)
                due = Alarms.Where(a => a.TriggerAtMillis <= DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).ToArray();
            foreach (var alarm in due)
                FireAlarm(alarm);
        }

        /// <summary>A tap on a posted notification: its content intent is sent; an auto-cancel notification goes away.</summary>
        public static void TapNotification(int id)
        {
            Notification notification;
            lock (Notifications)
                Notifications.TryGetValue(id, out notification);
            if (notification == null)
                return;
            if (notification.AutoCancel)
                NotificationManager.Instance.Cancel(id);
            AndroidEnvironment.Run(() => notification.ContentIntent?.Send());
            RunPending();
        }

        /// <summary>The user swipes a notification away: it is removed and its delete intent sent.</summary>
        public static void DismissNotification(int id)
        {
            Notification notification;
            lock (Notifications)
                Notifications.TryGetValue(id, out notification);
            if (notification == null)
                return;
            NotificationManager.Instance.Cancel(id);
            AndroidEnvironment.Run(() => notification.DeleteIntent?.Send());
            RunPending();
        }

        /// <summary>The full path of a folder inside the data folder (created if missing).</summary>
        public static string Folder(string relative)
        {
            var path = Path.Combine(DataDir, relative);
            Directory.CreateDirectory(path);
            return path;
        }

        internal static void Record<T>(List<T> list, T item)
        {
            lock (list)
                list.Add(item);
        }

        /// <summary>An attribute of the app's AndroidManifest.xml &lt;manifest&gt; element (android namespace), or null.</summary>
        internal static string ManifestValue(string name) => (string)Manifest?.Attribute(XName.Get(name, ResourceTable.AndroidNs));

        private static XElement Manifest
        {
            get
            {
                if (_manifestRead || AppAssembly == null)
                    return _manifest;
                _manifestRead = true;
                using var stream = AppAssembly.GetManifestResourceStream("AndroidManifest.xml");
                _manifest = stream == null ? null : XDocument.Load(stream).Root;
                return _manifest;
            }
        }

        private static string ManifestName(XElement element) => (string)element.Attribute(XName.Get("name", ResourceTable.AndroidNs));

        /// <summary>The class a manifest component names (android:name; ".X" is in the package), as Android loads it; null without a name.</summary>
        private static Type ManifestType(XElement component)
        {
            var name = component == null ? null : ManifestName(component);
            if (name == null)
                return null;
            name = name.StartsWith(".", StringComparison.Ordinal) ? PackageName + name : name;
            return AppAssembly.GetType(name) ?? RegisterAttribute.FindType(name) ?? throw new Java.Lang.RuntimeException("Unable to instantiate " + name + ": class not found");
        }

        internal static Type FindLauncherActivity()
        {
            var launcher = Manifest?.Element("application")?.Elements("activity").FirstOrDefault(a => a.Elements("intent-filter").Any(f =>
                f.Elements("action").Any(e => ManifestName(e) == Intent.ActionMain) && f.Elements("category").Any(e => ManifestName(e) == Intent.CategoryLauncher)));
            if (launcher != null)
                return ManifestType(launcher);
            var types = AppAssembly?.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList() ?? new List<Type>();
            return types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                   ?? types.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                       f.Actions.Contains(Intent.ActionMain) && f.Categories?.Contains(Intent.CategoryLauncher) == true));
        }

        /// <summary>The app's activity whose manifest intent filter takes the implicit intent (action, categories and DEFAULT, data scheme and host), or null.</summary>
        internal static Type FindActivity(Intent intent)
        {
            string Value(XElement e, string name) => (string)e.Attribute(XName.Get(name, ResourceTable.AndroidNs));
            var categories = (intent.Categories ?? new List<string>()).Append(Intent.CategoryDefault);
            var activity = intent.Data == null ? null : Manifest?.Element("application")?.Elements("activity").FirstOrDefault(a => a.Elements("intent-filter").Any(f =>
                f.Elements("action").Any(e => ManifestName(e) == intent.Action) && categories.All(c => f.Elements("category").Any(e => ManifestName(e) == c))
                && f.Elements("data").Any(d => Value(d, "scheme") == intent.Data.Scheme && Value(d, "host") == intent.Data.Host)));
            return activity == null ? null : ManifestType(activity);
        }

        /// <summary>Creates a component the way the runtime does: the public default constructor, else the (IntPtr, JniHandleOwnership) one.</summary>
        internal static object Create(Type type)
        {
            try
            {
                var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (ctor != null)
                    return ctor.Invoke(null);
                ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null)
                       ?? throw new Java.Lang.RuntimeException("Unable to instantiate " + type.FullName + ": no default or (IntPtr, JniHandleOwnership) constructor");
                return ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static bool Touch(View target, MotionEventActions action)
        {
            var e = MotionEvent.Obtain(0, 0, action, 0, 0, 0);
            var chain = new List<ViewGroup>();
            for (var p = target.Parent; p is ViewGroup g; p = g.Parent)
                chain.Insert(0, g);
            foreach (var group in chain)
                if (group.OnInterceptTouchEvent(e))
                    return group.DispatchTouchEvent(e);
            return target.DispatchTouchEvent(e);
        }

        // ---- services and broadcasts ----

        private static readonly Dictionary<Type, Service> RunningServices = new Dictionary<Type, Service>();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static int _startId;

        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Service).IsAssignableFrom(type))
                return null;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!RunningServices.TryGetValue(type, out var service))
                {
                    service = (Service)Create(type);
                    RunningServices[type] = service;
                    service.OnCreate();
                }

                service.OnStartCommand(intent, 0, ++_startId);
            });
            return intent.Component;
        }

        internal static void StopService(Service service)
        {
            if (RunningServices.TryGetValue(service.GetType(), out var running) && running == service)
            {
                RunningServices.Remove(service.GetType());
                service.OnDestroy();
            }
        }

        /// <summary>An explicit broadcast goes to a new instance of its receiver class; others to the registered receivers with that action.</summary>
        internal static void SendBroadcast(Context context, Intent intent)
        {
            var app = Application;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (intent.ComponentType != null)
                {
                    if (typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType))
                        ((BroadcastReceiver)Create(intent.ComponentType)).OnReceive(app, intent);
                    return;
                }

                (BroadcastReceiver, IntentFilter)[] receivers;
                lock (Receivers)
                    receivers = Receivers.ToArray();
                foreach (var (receiver, filter) in receivers)
                    if (filter.HasAction(intent.Action))
                        receiver.OnReceive(app, intent);
            });
        }

        internal static Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
                lock (Receivers)
                    Receivers.Add((receiver, filter));
            return filter.HasAction(Intent.ActionBatteryChanged)
                ? new Intent(Intent.ActionBatteryChanged).PutExtra(BatteryManager.ExtraPlugged, BatteryPlugged)
                : null;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
                if (Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }
    }
}
