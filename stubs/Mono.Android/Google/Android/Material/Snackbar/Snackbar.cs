// Stand-in for Google.Android.Material (Android host): Snackbar. Show() records it in HostDevice.Snackbars; a host can
// press its action (PerformAction).
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        public int Duration { get; set; }

        public bool IsShown { get; protected set; }

        /// <summary>The bar's own view (a layout with the message and the action button).</summary>
        public abstract View View { get; }

        public virtual void Show()
        {
            IsShown = true;
        }

        public virtual void Dismiss() => IsShown = false;
    }

    public class Snackbar : BaseTransientBottomBar
    {
        private readonly LinearLayout _layout;
        private readonly TextView _text;
        private readonly Button _action;

        private Snackbar(View parent, string text, int duration)
        {
            var context = parent.Context;
            _layout = new LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Horizontal };
            _text = new TextView(context) { Text = text };
            _action = new Button(context) { Visibility = ViewStates.Gone };
            _action.Click += (s, e) =>
            {
                ActionHandler?.Invoke(_action);
                Dismiss();
            };
            _layout.AddView(_text);
            _layout.AddView(_action);
            Duration = duration;
        }

        public override View View => _layout;

        public string Text => _text.Text;

        public string ActionText => _action.Visibility == ViewStates.Visible ? _action.Text : null;

        public int ActionTextColor { get; private set; }

        private Action<View> ActionHandler { get; set; }

        public static Snackbar Make(View view, string text, int duration)
        {
            if (view == null)
                throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            return new Snackbar(view, text, duration);
        }

        public static Snackbar Make(View view, int resId, int duration) => Make(view, view.Context.Resources.GetString(resId), duration);

        public Snackbar SetText(string message)
        {
            _text.Text = message;
            return this;
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            _action.Text = text;
            _action.Visibility = string.IsNullOrEmpty(text) || clickHandler == null ? ViewStates.Gone : ViewStates.Visible;
            ActionHandler = clickHandler;
            return this;
        }

        public Snackbar SetAction(string text, View.IOnClickListener listener) => SetAction(text, listener == null ? null : v => listener.OnClick(v));

        public Snackbar SetActionTextColor(Color color)
        {
            ActionTextColor = color.ToArgb();
            return this;
        }

        public Snackbar SetActionTextColor(int color)
        {
            ActionTextColor = color;
            return this;
        }

        public Snackbar SetActionTextColor(ColorStateList colors)
        {
            // Only the default colour is kept; the library keeps the whole list for the button's
            // states.
            ActionTextColor = colors.DefaultColor;
            return this;
        }

        /// <summary>
        /// IsShown is true at once and stays so until Dismiss or the action; Duration never
        /// dismisses the bar here, while the library shows it through a queue and dismisses it when
        /// the duration runs out.
        /// </summary>
        public override void Show()
        {
            base.Show();
            global::Android.App.HostDevice.Record(global::Android.App.HostDevice.Snackbars, this);
        }

        /// <summary>A tap on the action button.</summary>
        public bool PerformAction() => IsShown && _action.Visibility == ViewStates.Visible && _action.PerformClick();

        public override string ToString() => Text + (ActionText == null ? string.Empty : " [" + ActionText + "]");
    }
}
