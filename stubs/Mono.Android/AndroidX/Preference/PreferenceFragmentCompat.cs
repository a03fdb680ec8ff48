// Stand-in for AndroidX.Preference (Android host): PreferenceManager, PreferenceFragmentCompat (the preferences from
// res/xml shown as a list of views: title, summary, a switch for two-state ones; a tap clicks the preference) and
// the preference dialogs.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Preference
{
    public class PreferenceManager : Java.Lang.Object
    {
        internal PreferenceManager(Context context, PreferenceFragmentCompat fragment)
        {
            Context = context;
            Fragment = fragment;
        }

        public Context Context { get; }

        internal PreferenceFragmentCompat Fragment { get; }

        public ISharedPreferences SharedPreferences => GetDefaultSharedPreferences(Context);

        public PreferenceScreen PreferenceScreen { get; internal set; }

        /// <summary>The app's default preferences (file &lt;package&gt;_preferences).</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);

        /// <summary>Stores the default values of the preferences in res/xml/&lt;name&gt; that have no value yet.</summary>
        public static void SetDefaultValues(Context context, int resId, bool readAgain) =>
            new PreferenceManager(context, null).Inflate(resId).Attach(new PreferenceManager(context, null));

        /// <summary>Builds the preference tree of res/xml/&lt;name&gt;.xml.</summary>
        internal PreferenceScreen Inflate(int resId)
        {
            var root = ResourceTable.LoadXml(resId, "xml");
            return (PreferenceScreen)Create(root, true);
        }

        private Preference Create(XElement element, bool isRoot)
        {
            var attrs = new XmlAttributeSet(element);
            var name = element.Name.LocalName;
            Type type;
            if (isRoot || name == "PreferenceScreen")
                type = typeof(PreferenceScreen);
            else
                type = Android.Runtime.RegisterAttribute.FindType(name.Contains('.') ? name : "AndroidX.Preference." + name)
                       ?? throw new Android.Views.InflateException("Preference class not found: " + name);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
                       ?? throw new Android.Views.InflateException("Preference " + name + " has no (Context, IAttributeSet) constructor");
            Preference preference;
            try
            {
                preference = (Preference)ctor.Invoke(new object[] { Context, attrs });
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                throw new Android.Views.InflateException("Error inflating preference " + name + ": " + e.InnerException.Message, e.InnerException);
            }

            if (preference is PreferenceGroup group)
                foreach (var child in element.Elements())
                    group.AddPreference(Create(child, false));
            return preference;
        }
    }

    public abstract class PreferenceFragmentCompat : AndroidX.Fragment.App.Fragment
    {
        private LinearLayout _list;

        protected PreferenceFragmentCompat()
        {
        }

        protected PreferenceFragmentCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PreferenceManager PreferenceManager { get; private set; }

        public PreferenceScreen PreferenceScreen
        {
            get => PreferenceManager?.PreferenceScreen;
            set
            {
                PreferenceManager.PreferenceScreen = value;
                value.Attach(PreferenceManager);
                BindPreferences();
            }
        }

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            PreferenceManager = new PreferenceManager(RequireContext(), this);
            OnCreatePreferences(savedInstanceState, Arguments?.GetString("androidx.preference.PreferenceFragmentCompat.PREFERENCE_ROOT"));
        }

        public void AddPreferencesFromResource(int preferencesResId)
        {
            var screen = PreferenceManager.Inflate(preferencesResId);
            if (PreferenceScreen == null)
            {
                PreferenceScreen = screen;
                return;
            }

            foreach (var child in screen.Children.ToList())
                PreferenceScreen.AddPreference(child);
            BindPreferences();
        }

        public void SetPreferencesFromResource(int preferencesResId, string key)
        {
            var screen = PreferenceManager.Inflate(preferencesResId);
            PreferenceScreen = key == null ? screen : screen.FindPreference(key) as PreferenceScreen ?? screen;
        }

        public Preference FindPreference(string key) => PreferenceScreen?.FindPreference(key);

        public T FindPreference<T>(string key) where T : Preference => (T)FindPreference(key);

        /// <summary>Opens the dialog of a dialog preference (list preferences get a ListPreferenceDialogFragmentCompat).</summary>
        public virtual void OnDisplayPreferenceDialog(Preference preference)
        {
            // Only a ListPreference gets a dialog in this stub, and any other dialog preference
            // throws here, unlike AndroidX, which also opens dialogs for EditTextPreference and
            // MultiSelectListPreference.
            AndroidX.Fragment.App.DialogFragment dialog = preference switch
            {
                ListPreference => ListPreferenceDialogFragmentCompat.NewInstance(preference.Key),
                _ => null
            };
            if (dialog == null)
                throw new Java.Lang.IllegalArgumentException("Cannot display dialog for an unknown Preference type: " + preference.GetType().Name);
            dialog.SetTargetFragment(this, 0);
            dialog.Show(ParentFragmentManager, "androidx.preference.PreferenceFragment.DIALOG");
        }

        /// <summary>
        /// Always false in this stub, so a preference with a fragment set opens nothing, unlike
        /// AndroidX, whose default starts that preference's fragment through the activity or parent
        /// callback.
        /// </summary>
        public virtual bool OnPreferenceTreeClick(Preference preference) => false;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The list here is a plain vertical LinearLayout inside a ScrollView, with one view
            // per preference built at once, unlike AndroidX, which shows the preferences in a
            // RecyclerView.
            _list = new LinearLayout(RequireContext()) { Orientation = Android.Widget.Orientation.Vertical, Id = Android.Resource.Id.List };
            BindPreferences();
            return new ScrollView(RequireContext()) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) }.With(_list);
        }

        public override void OnDestroyView()
        {
            _list = null;
            base.OnDestroyView();
        }

        /// <summary>One row per visible preference: a category's title, or a clickable row with title, summary and a switch.</summary>
        private void BindPreferences()
        {
            if (_list == null || PreferenceScreen == null)
                return;
            _list.RemoveAllViews();
            Add(PreferenceScreen);
        }

        private void Add(PreferenceGroup group)
        {
            foreach (var preference in group.Children)
            {
                preference.Changed -= BindPreferences;
                preference.Changed += BindPreferences;
                if (!preference.Visible)
                    continue;
                var context = RequireContext();
                var row = new LinearLayout(context) { Orientation = Android.Widget.Orientation.Vertical, Enabled = preference.Enabled, Tag = new Java.Lang.String(preference.Key ?? string.Empty) };
                row.AddView(new TextView(context) { Id = Android.Resource.Id.Title, Text = preference.Title ?? string.Empty, Enabled = preference.Enabled });
                if (!string.IsNullOrEmpty(preference.Summary))
                    row.AddView(new TextView(context) { Id = Android.Resource.Id.Text2, Text = preference.Summary, Enabled = preference.Enabled });
                if (preference is TwoStatePreference twoState)
                {
                    var widget = new Switch(context) { Enabled = preference.Enabled, Clickable = false };
                    widget.Checked = twoState.Checked;
                    row.AddView(widget);
                }

                if (preference is PreferenceCategory category)
                {
                    _list.AddView(row);
                    Add(category);
                    continue;
                }

                // A nested PreferenceScreen gets no row at all in this stub, unlike AndroidX,
                // which shows it as a row that a tap opens as its own screen.
                if (preference is PreferenceGroup)
                    continue;
                var target = preference;
                row.Click += (s, e) => target.PerformClick();
                _list.AddView(row);
            }
        }
    }

    internal static class ViewGroupExtensions
    {
        internal static ViewGroup With(this ViewGroup group, View child)
        {
            group.AddView(child);
            return group;
        }
    }

    /// <summary>The dialog of a DialogPreference: the fragment's target is the preference fragment, its "key" argument the preference.</summary>
    public abstract class PreferenceDialogFragmentCompat : AndroidX.AppCompat.App.AppCompatDialogFragment, IDialogInterfaceOnClickListener
    {
        protected const string ArgKey = "key";
        private int _whichButton = (int)DialogButtonType.Negative;

        protected PreferenceDialogFragmentCompat()
        {
        }

        protected PreferenceDialogFragmentCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public DialogPreference Preference =>
            (TargetFragment as PreferenceFragmentCompat)?.FindPreference(RequireArguments().GetString(ArgKey)) as DialogPreference;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            _whichButton = (int)DialogButtonType.Negative;
            var preference = Preference;
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(RequireContext())
                .SetTitle(preference?.DialogTitle)
                .SetPositiveButton(preference?.PositiveButtonText ?? "OK", (s, e) => OnClick(null, e.Which))
                .SetNegativeButton(preference?.NegativeButtonText ?? "Cancel", (s, e) => OnClick(null, e.Which));
            var view = OnCreateDialogView(RequireContext());
            if (view != null)
            {
                OnBindDialogView(view);
                builder.SetView(view);
            }
            else if (preference?.DialogMessage != null)
            {
                builder.SetMessage(preference.DialogMessage);
            }

            OnPrepareDialogBuilder(builder);
            return builder.Create();
        }

        protected virtual View OnCreateDialogView(Context context) => null;

        protected virtual void OnBindDialogView(View view)
        {
        }

        protected virtual void OnPrepareDialogBuilder(AndroidX.AppCompat.App.AlertDialog.Builder builder)
        {
        }

        public virtual void OnClick(IDialogInterface dialog, int which) => _whichButton = which;

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            OnDialogClosed(_whichButton == (int)DialogButtonType.Positive);
        }

        public abstract void OnDialogClosed(bool positiveResult);
    }

    public class ListPreferenceDialogFragmentCompat : PreferenceDialogFragmentCompat
    {
        private int _clickedIndex = -1;

        public ListPreferenceDialogFragmentCompat()
        {
        }

        protected ListPreferenceDialogFragmentCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static ListPreferenceDialogFragmentCompat NewInstance(string key)
        {
            var fragment = new ListPreferenceDialogFragmentCompat();
            var args = new Bundle();
            args.PutString(ArgKey, key);
            fragment.Arguments = args;
            return fragment;
        }

        /// <summary>The entries as a list: tapping one chooses it (as a positive answer) and closes the dialog.</summary>
        protected override void OnPrepareDialogBuilder(AndroidX.AppCompat.App.AlertDialog.Builder builder)
        {
            var preference = (ListPreference)Preference;
            _clickedIndex = preference.FindIndexOfValue(preference.Value);
            builder.SetItems(preference.GetEntries(), (s, e) =>
            {
                _clickedIndex = e.Which;
                OnClick(null, (int)DialogButtonType.Positive);
            });
            builder.SetPositiveButton(null, null);
        }

        public override void OnDialogClosed(bool positiveResult)
        {
            var preference = (ListPreference)Preference;
            if (!positiveResult || _clickedIndex < 0 || preference == null)
                return;
            var value = preference.GetEntryValues()[_clickedIndex];
            if (preference.CallChangeListener(new Java.Lang.String(value)))
                preference.Value = value;
        }
    }
}
