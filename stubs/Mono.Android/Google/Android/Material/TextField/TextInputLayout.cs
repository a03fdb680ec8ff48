// Stand-in for Google.Android.Material (Android host): TextInputLayout (a hint and an error around an EditText).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        private string _error;

        public TextInputLayout(Context context) : this(context, null)
        {
        }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            Hint = AndroidAttr(attrs, "hint");
        }

        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditText EditText { get; private set; }

        public string Hint { get; set; }

        public bool HintEnabled { get; set; } = true;

        public string HelperText { get; set; }

        public bool ErrorEnabled { get; set; }

        /// <summary>The error shown under the field; setting one turns ErrorEnabled on.</summary>
        public string Error
        {
            get => ErrorEnabled ? _error : null;
            set
            {
                _error = value;
                if (!string.IsNullOrEmpty(value))
                    ErrorEnabled = true;
            }
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            // A second EditText is ignored here, where the library throws
            // IllegalArgumentException; the field's own hint is copied but, unlike the library,
            // not cleared.
            if (child is EditText edit && EditText == null)
            {
                EditText = edit;
                if (Hint == null)
                    Hint = edit.Hint;
            }
        }
    }
}
