// Stand-in for Mono.Android (Android host): Intent, IntentFilter and activity flags.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        ClearTask = 0x8000,
        NoAnimation = 0x10000,
        ReorderToFront = 0x20000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        private readonly List<string> _categories = new List<string>();
        private Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            SetClass(packageContext, type);
        }

        /// <summary>
        /// Package is not copied here, unlike in Android's copy constructor, so the copies made by
        /// PendingIntent and Send lose it.
        /// </summary>
        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            Component = o.Component;
            ComponentType = o.ComponentType;
            _categories.AddRange(o._categories);
            if (o._extras != null)
                _extras = new Bundle(o._extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public string Package { get; set; }

        public ComponentName Component { get; set; }

        /// <summary>The managed type of an explicit intent (new Intent(context, typeof(X))).</summary>
        public Type ComponentType { get; private set; }

        /// <summary>
        /// Returns a fresh copy, so adding to it does not change the intent; Android hands back its
        /// live set.
        /// </summary>
        public ICollection<string> Categories => _categories.Count == 0 ? null : _categories.ToList();

        /// <summary>A copy-free view of the extras, or null when none were put.</summary>
        public Bundle Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category))
                _categories.Add(category);
            return this;
        }

        public bool HasCategory(string category) => _categories.Contains(category);

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(packageContext, type);
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            ComponentType = component == null ? null : Android.Runtime.RegisterAttribute.FindType(component.ClassName);
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => pm.ResolveActivityComponent(this);

        private Bundle ExtrasForWrite => _extras ??= new Bundle();

        public Intent PutExtra(string name, string value) { ExtrasForWrite.PutString(name, value); return this; }

        public Intent PutExtra(string name, string[] value) { ExtrasForWrite.PutStringArray(name, value); return this; }

        public Intent PutExtra(string name, bool value) { ExtrasForWrite.PutBoolean(name, value); return this; }

        public Intent PutExtra(string name, int value) { ExtrasForWrite.PutInt(name, value); return this; }

        public Intent PutExtra(string name, long value) { ExtrasForWrite.PutLong(name, value); return this; }

        public Intent PutExtra(string name, double value) { ExtrasForWrite.PutDouble(name, value); return this; }

        public Intent PutExtra(string name, byte[] value) { ExtrasForWrite.PutByteArray(name, value); return this; }

        public Intent PutExtra(string name, Bundle value) { ExtrasForWrite.PutBundle(name, value); return this; }

        public Intent PutExtra(string name, IParcelable value) { ExtrasForWrite.PutParcelable(name, value); return this; }

        public Intent PutExtras(Bundle extras) { ExtrasForWrite.PutAll(extras); return this; }

        public bool HasExtra(string name) => _extras?.ContainsKey(name) == true;

        public void RemoveExtra(string name) => _extras?.Remove(name);

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        public int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;

        public long GetLongExtra(string name, long defaultValue) => _extras?.GetLong(name, defaultValue) ?? defaultValue;

        public Bundle GetBundleExtra(string name) => _extras?.GetBundle(name);

        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name);

        /// <summary>
        /// Returns the target itself; Android wraps it in a new chooser intent that carries the
        /// target and title as extras.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;

        public override string ToString() =>
            "Intent { " + string.Join(" ", new[]
            {
                Action == null ? null : "act=" + Action,
                _categories.Count == 0 ? null : "cat=[" + string.Join(",", _categories) + "]",
                Data == null ? null : "dat=" + Data,
                Type == null ? null : "typ=" + Type,
                Component == null ? null : "cmp=" + Component.FlattenToString(),
                _extras == null ? null : "(has extras)"
            }.Where(s => s != null)) + " }";
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        /// <summary>
        /// Duplicates are kept here; Android skips an action that the filter already has.
        /// </summary>
        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);

        public IReadOnlyList<string> Actions => _actions;
    }
}
