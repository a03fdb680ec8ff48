// Stand-in for AndroidX.Preference (Android host): preferences stored in the default shared preferences, read from
// res/xml; a tap on a preference runs its click handlers, toggles a switch or opens the preference's dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace AndroidX.Preference
{
    public class Preference : Java.Lang.Object
    {
        private readonly string _defaultValue;
        private string _title;
        private string _summary;
        private bool _enabled = true;
        private bool _visible = true;

        public Preference(Context context) : this(context, null)
        {
        }

        public Preference(Context context, IAttributeSet attrs)
        {
            Context = context;
            if (attrs == null)
                return;
            // Unlike AndroidX, which also reads selectable and order from the XML, this leaves
            // Selectable true and Order zero whatever the XML says.
            Key = Attr(attrs, "key");
            _title = Resources.Unescape(Attr(attrs, "title"));
            _summary = Resources.Unescape(Attr(attrs, "summary"));
            _enabled = Attr(attrs, "enabled") != "false";
            _visible = Attr(attrs, "isPreferenceVisible") != "false";
            IsPersistent = Attr(attrs, "persistent") != "false";
            _defaultValue = Attr(attrs, "defaultValue");
            Dependency = Attr(attrs, "dependency");
        }

        protected Preference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Context = Android.App.HostDevice.Application;
        }

        public Context Context { get; }

        public string Key { get; set; }

        public string Dependency { get; set; }

        public bool IsPersistent { get; set; } = true;

        public int Order { get; set; }

        public PreferenceManager PreferenceManager { get; private set; }

        public PreferenceGroup Parent { get; internal set; }

        public ISharedPreferences SharedPreferences => PreferenceManager?.SharedPreferences;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                NotifyChanged();
            }
        }

        public virtual string Summary
        {
            get => _summary;
            set
            {
                _summary = value;
                NotifyChanged();
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                NotifyChanged();
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                NotifyChanged();
            }
        }

        public bool Selectable { get; set; } = true;

        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;

        internal event Action Changed;

        public void SetTitle(int titleResId) => Title = Context.Resources.GetString(titleResId);

        public void SetSummary(int summaryResId) => Summary = Context.Resources.GetString(summaryResId);

        /// <summary>A tap: the click handlers first; unless one handled it, the preference's own action (toggle, dialog).</summary>
        public void PerformClick()
        {
            // Only the preference's own flag is checked; in AndroidX, isEnabled is also false
            // while the preference named by Dependency disables its dependents.
            if (!_enabled || !Selectable)
                return;
            OnClick();
            var handler = PreferenceClick;
            if (handler != null)
            {
                var args = new PreferenceClickEventArgs(true, this);
                handler(this, args);
                if (args.Handled)
                    return;
            }

            // The tap ends here; when the tree click returns false, AndroidX goes on to start an
            // intent set on the preference, which this stub lacks.
            PreferenceManager?.Fragment?.OnPreferenceTreeClick(this);
        }

        protected virtual void OnClick()
        {
        }

        /// <summary>Asks the change handlers whether the new value may be stored.</summary>
        public bool CallChangeListener(Java.Lang.Object newValue)
        {
            var handler = PreferenceChange;
            if (handler == null)
                return true;
            var args = new PreferenceChangeEventArgs(true, this, newValue);
            handler(this, args);
            return args.Handled;
        }

        protected virtual void NotifyChanged() => Changed?.Invoke();

        protected bool ShouldPersist() => PreferenceManager != null && IsPersistent && Key != null;

        protected string GetPersistedString(string defaultReturnValue) =>
            ShouldPersist() ? SharedPreferences.GetString(Key, defaultReturnValue) : defaultReturnValue;

        protected bool GetPersistedBoolean(bool defaultReturnValue) =>
            ShouldPersist() ? SharedPreferences.GetBoolean(Key, defaultReturnValue) : defaultReturnValue;

        protected int GetPersistedInt(int defaultReturnValue) =>
            ShouldPersist() ? SharedPreferences.GetInt(Key, defaultReturnValue) : defaultReturnValue;

        protected bool PersistString(string value)
        {
            if (!ShouldPersist())
                return false;
            SharedPreferences.Edit().PutString(Key, value).Apply();
            return true;
        }

        protected bool PersistBoolean(bool value)
        {
            if (!ShouldPersist())
                return false;
            SharedPreferences.Edit().PutBoolean(Key, value).Apply();
            return true;
        }

        protected bool PersistInt(int value)
        {
            if (!ShouldPersist())
                return false;
            SharedPreferences.Edit().PutInt(Key, value).Apply();
            return true;
        }

        /// <summary>The stored value, or (when none is stored) the default value from the XML, which is then stored.</summary>
        protected virtual void OnSetInitialValue(string defaultValue)
        {
        }

        internal virtual void Attach(PreferenceManager manager)
        {
            PreferenceManager = manager;
            // AndroidX calls OnSetInitialValue only when a value is stored or a default is given.
            // Here it is also called with null, so a switch with no defaultValue and nothing
            // stored gets false persisted on attach.
            OnSetInitialValue(ShouldPersist() && SharedPreferences.Contains(Key) ? null : _defaultValue);
        }

        internal static string Attr(IAttributeSet attrs, string name) =>
            ResourceTable.Resolve(attrs.GetAttributeValue(ResourceTable.AndroidNs, name) ?? attrs.GetAttributeValue(ResourceTable.AutoNs, name));

        public override string ToString() => string.Join(" ", new[] { _title, _summary }.Where(s => !string.IsNullOrEmpty(s)));

        public class PreferenceChangeEventArgs : EventArgs
        {
            public PreferenceChangeEventArgs(bool handled, Preference preference, Java.Lang.Object newValue)
            {
                Handled = handled;
                Preference = preference;
                NewValue = newValue;
            }

            public bool Handled { get; set; }

            public Preference Preference { get; }

            public Java.Lang.Object NewValue { get; }
        }

        public class PreferenceClickEventArgs : EventArgs
        {
            public PreferenceClickEventArgs(bool handled, Preference preference)
            {
                Handled = handled;
                Preference = preference;
            }

            public bool Handled { get; set; }

            public Preference Preference { get; }
        }
    }

    public class PreferenceGroup : Preference
    {
        private readonly List<Preference> _children = new List<Preference>();

        public PreferenceGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int PreferenceCount => _children.Count;

        public Preference GetPreference(int index) => _children[index];

        public bool AddPreference(Preference preference)
        {
            // A preference already in the group is listed twice here, and Order plays no part.
            // AndroidX returns true without adding it again and places children by Order.
            _children.Add(preference);
            preference.Parent = this;
            if (PreferenceManager != null)
                preference.Attach(PreferenceManager);
            NotifyChanged();
            return true;
        }

        public bool RemovePreference(Preference preference)
        {
            // Unlike in AndroidX, the removed preference keeps its Parent.
            var removed = _children.Remove(preference);
            NotifyChanged();
            return removed;
        }

        public void RemoveAll()
        {
            _children.Clear();
            NotifyChanged();
        }

        public Preference FindPreference(string key)
        {
            // Only the children are searched. AndroidX first returns the group itself when its own
            // key matches, and rejects a null key.
            foreach (var child in _children)
            {
                if (child.Key == key)
                    return child;
                if (child is PreferenceGroup group && group.FindPreference(key) is { } found)
                    return found;
            }

            return null;
        }

        internal IEnumerable<Preference> Children => _children;

        internal override void Attach(PreferenceManager manager)
        {
            base.Attach(manager);
            foreach (var child in _children)
                child.Attach(manager);
        }
    }

    public class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TwoStatePreference : Preference
    {
        private bool _checked;

        public TwoStatePreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SummaryOn = attrs == null ? null : Attr(attrs, "summaryOn");
            SummaryOff = attrs == null ? null : Attr(attrs, "summaryOff");
        }

        protected TwoStatePreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The state; setting it stores it.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                var changed = _checked != value;
                _checked = value;
                PersistBoolean(value);
                if (changed)
                    NotifyChanged();
            }
        }

        public string SummaryOn { get; set; }

        public string SummaryOff { get; set; }

        protected override void OnClick()
        {
            // The state toggles without asking the change handlers. AndroidX first calls
            // CallChangeListener with the new state and keeps the old one when it returns false.
            Checked = !Checked;
        }

        protected override void OnSetInitialValue(string defaultValue) => Checked = GetPersistedBoolean(defaultValue == "true");
    }

    public class SwitchPreferenceCompat : TwoStatePreference
    {
        public SwitchPreferenceCompat(Context context) : this(context, null)
        {
        }

        public SwitchPreferenceCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public abstract class DialogPreference : Preference
    {
        protected DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs == null)
                return;
            DialogTitle = Attr(attrs, "dialogTitle") ?? Title;
            DialogMessage = Attr(attrs, "dialogMessage");
            PositiveButtonText = Attr(attrs, "positiveButtonText");
            NegativeButtonText = Attr(attrs, "negativeButtonText");
        }

        protected DialogPreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string DialogTitle { get; set; }

        public string DialogMessage { get; set; }

        public string PositiveButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        protected override void OnClick() => PreferenceManager?.Fragment?.OnDisplayPreferenceDialog(this);
    }

    public class ListPreference : DialogPreference
    {
        private string _value;

        public ListPreference(Context context) : this(context, null)
        {
        }

        public ListPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs == null)
                return;
            Entries = Array(context, attrs, "entries");
            EntryValues = Array(context, attrs, "entryValues");
        }

        internal string[] Entries { get; private set; }

        internal string[] EntryValues { get; private set; }

        public string Value
        {
            get => _value;
            set
            {
                var changed = _value != value;
                _value = value;
                PersistString(value);
                if (changed)
                    NotifyChanged();
            }
        }

        /// <summary>The entry (display text) of the current value.</summary>
        public string Entry => FindIndexOfValue(_value) is var i && i >= 0 && Entries != null && i < Entries.Length ? Entries[i] : null;

        public string[] GetEntries() => Entries;

        public string[] GetEntryValues() => EntryValues;

        public void SetEntries(string[] entries) => Entries = entries;

        public void SetEntries(int entriesResId) => Entries = Context.Resources.GetStringArray(entriesResId);

        public void SetEntryValues(string[] entryValues) => EntryValues = entryValues;

        public void SetValueIndex(int index)
        {
            if (EntryValues != null)
                Value = EntryValues[index];
        }

        public int FindIndexOfValue(string value) => value == null || EntryValues == null ? -1 : System.Array.IndexOf(EntryValues, value);

        public override string Summary
        {
            get
            {
                var summary = base.Summary;
                // As AndroidX: the summary is a format ("%s" the chosen entry, "%%" a percent sign).
                return summary != null ? Android.Content.Res.Resources.JavaFormat(summary, new object[] { Entry ?? string.Empty }) : summary;
            }
            set => base.Summary = value;
        }

        protected override void OnSetInitialValue(string defaultValue) => Value = GetPersistedString(defaultValue);

        private static string[] Array(Context context, IAttributeSet attrs, string name)
        {
            var raw = attrs.GetAttributeValue(ResourceTable.AndroidNs, name) ?? attrs.GetAttributeValue(ResourceTable.AutoNs, name);
            var id = raw == null ? 0 : ResourceTable.IdOfReference(raw);
            return id == 0 ? null : context.Resources.GetStringArray(id);
        }
    }
}
