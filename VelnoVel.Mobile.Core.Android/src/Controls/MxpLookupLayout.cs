/*
 * A horizontal row of an icon beside a vertical stack of label and two lines, all built in code.
 * The icon and the second line stay hidden until they are given content, and the click handler set
 * up in the constructor runs Command.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A row that looks a value up: an icon, a label and two lines of text. A tap runs Command (when it can execute)
    /// and raises Click.
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpLookupLayout")]
    public class MxpLookupLayout : LinearLayout
    {
        private readonly ImageView _image;
        private readonly TextView _label;
        private readonly TextView _line1;
        private readonly TextView _line2;

        public MxpLookupLayout(Context context) : this(context, null)
        {
        }

        public MxpLookupLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;
            // Hidden until Image is set, so a row without an icon takes no space for it.
            _image = new ImageView(context) { Visibility = ViewStates.Gone };
            var texts = new LinearLayout(context) { Orientation = Orientation.Vertical };
            _label = new TextView(context);
            _line1 = new TextView(context);
            _line2 = new TextView(context) { Visibility = ViewStates.Gone };
            texts.AddView(_label);
            texts.AddView(_line1);
            texts.AddView(_line2);
            AddView(_image);
            AddView(texts);
            // Subscribed in the constructor, so it is in place before any Click handler added from
            // outside. Command gets null as its parameter and is skipped when it is null or when
            // CanExecute(null) is false.
            Click += (sender, args) =>
            {
                if (Command != null && Command.CanExecute(null))
                    Command.Execute(null);
            };
        }

        protected MxpLookupLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ICommand Command { get; set; }

        public Drawable Image
        {
            get => _image.Drawable;
            set
            {
                _image.SetImageDrawable(value);
                // Setting null hides the icon again.
                _image.Visibility = value == null ? ViewStates.Gone : ViewStates.Visible;
            }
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

        /// <summary>
        /// The second line shows only when it has text.
        /// </summary>
        public string Line2
        {
            get => _line2.Text;
            set
            {
                _line2.Text = value;
                // Both null and "" hide the line; " " still shows it.
                _line2.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }
}
