/*
 * Wraps one EditText in a vertical LinearLayout and exposes its text, text-change event and
 * enabled state as the layout's own, so bindings on the layout reach the inner field. The field is
 * created and added in the public constructors.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A text field in a layout: Text and TextChanged are those of the inner TextEdit.
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpTextEditLayout")]
    public class MxpTextEditLayout : LinearLayout
    {
        public MxpTextEditLayout(Context context) : this(context, null)
        {
        }

        public MxpTextEditLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            TextEdit = new EditText(context);
            AddView(TextEdit);
        }

        protected MxpTextEditLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditText TextEdit { get; }

        public string Text
        {
            get => TextEdit.Text;
            set => TextEdit.Text = value;
        }

        /// <summary>
        /// Handlers are added to and removed from the EditText itself; the layout keeps no list of
        /// them.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add => TextEdit.TextChanged += value;
            remove => TextEdit.TextChanged -= value;
        }

        public override bool Enabled
        {
            get => base.Enabled;
            // Setting both keeps the layout and its field in step, so disabling the layout also
            // stops typing into the EditText. The getter reports only the layout's own flag.
            set
            {
                base.Enabled = value;
                TextEdit.Enabled = value;
            }
        }
    }
}
