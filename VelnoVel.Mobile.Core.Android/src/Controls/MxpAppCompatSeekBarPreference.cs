/*
 * A dialog preference for a whole number. The preference holds the value, clamps it to Min and Max
 * and persists it. The dialog fragment builds a seek bar from those three values and, on OK,
 * offers the new value to the change listener before storing it.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Preference;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A whole-number setting picked on a seek bar in a dialog (android:min, android:max; 0 to 100 by default).
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpAppCompatSeekBarPreference")]
    public class MxpAppCompatSeekBarPreference : DialogPreference
    {
        private const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private int _value;

        public MxpAppCompatSeekBarPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The bounds come from android:min and android:max in the layout XML; with no
            // attributes they are 0 and 100.
            Min = attrs?.GetAttributeIntValue(AndroidNamespace, "min", 0) ?? 0;
            Max = attrs?.GetAttributeIntValue(AndroidNamespace, "max", 100) ?? 100;
        }

        protected MxpAppCompatSeekBarPreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Min { get; set; }

        public int Max { get; set; }

        public int Value
        {
            get => _value;
            set
            {
                // Min must not exceed Max, or Math.Clamp throws; 150 with Max 100 is stored as
                // 100. Persisting and NotifyChanged run on every set, even when the value is
                // unchanged.
                _value = Math.Clamp(value, Min, Max);
                PersistInt(_value);
                NotifyChanged();
            }
        }

        protected override void OnSetInitialValue(string defaultValue)
        {
            // A persisted value wins. The XML default applies only when nothing is persisted, and
            // a default that is not an integer falls back to Min.
            Value = GetPersistedInt(int.TryParse(defaultValue, out var value) ? value : Min);
        }
    }

    /// <summary>
    /// The dialog of a MxpAppCompatSeekBarPreference: OK stores the seek bar's value.
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpAppCompatSeekBarPreferenceDialog")]
    public class MxpAppCompatSeekBarPreferenceDialog : PreferenceDialogFragmentCompat
    {
        private SeekBar _seekBar;

        public MxpAppCompatSeekBarPreferenceDialog()
        {
        }

        protected MxpAppCompatSeekBarPreferenceDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static MxpAppCompatSeekBarPreferenceDialog NewInstance(Context context, Preference preference)
        {
            var arguments = new Android.OS.Bundle();
            // The base dialog fragment finds its preference again through this key, also after
            // recreation.
            arguments.PutString(ArgKey, preference.Key);
            return new MxpAppCompatSeekBarPreferenceDialog { Arguments = arguments };
        }

        protected override View OnCreateDialogView(Context context)
        {
            var preference = (MxpAppCompatSeekBarPreference)Preference;
            _seekBar = new SeekBar(context) { Min = preference.Min, Max = preference.Max, Progress = preference.Value };
            return _seekBar;
        }

        public override void OnDialogClosed(bool positiveResult)
        {
            var preference = Preference as MxpAppCompatSeekBarPreference;
            if (!positiveResult || preference == null || _seekBar == null)
                return;
            // A change listener that returns false keeps the stored value as it was.
            if (preference.CallChangeListener(new Java.Lang.JavaObjectWrapper(_seekBar.Progress)))
                preference.Value = _seekBar.Progress;
        }
    }
}
