/*
 * A vertical stack of three text views built in code: a label, then two lines of read-only text.
 * Each is exposed as a string property that reads and writes its view's text directly.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A label over a block of read-only text.
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpDescriptionLayout")]
    public class MxpDescriptionLayout : LinearLayout
    {
        private readonly TextView _label;
        private readonly TextView _line1;
        private readonly TextView _line2;

        /// <summary>
        /// Chains with no attributes, so instances built in code and instances inflated from XML
        /// get the same children.
        /// </summary>
        public MxpDescriptionLayout(Context context) : this(context, null)
        {
        }

        public MxpDescriptionLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            _label = new TextView(context);
            _line1 = new TextView(context);
            _line2 = new TextView(context);
            AddView(_label);
            AddView(_line1);
            AddView(_line2);
        }

        /// <summary>
        /// Wraps an existing Java object and builds no child views.
        /// </summary>
        protected MxpDescriptionLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Label
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public string Line1
        {
            get => _line1.Text;
            set => _line1.Text = value;
        }

        public string Line2
        {
            get => _line2.Text;
            set => _line2.Text = value;
        }
    }
}
