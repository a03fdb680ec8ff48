// Stand-in for AndroidX.AppCompat (Android host): Toolbar (title and the navigation button).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : this(context, null)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Title = Android.Content.Res.Resources.Unescape(AppAttr(attrs, "title") ?? AndroidAttr(attrs, "title"));
            Subtitle = AppAttr(attrs, "subtitle");
        }

        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public Drawable NavigationIcon { get; set; }

        public string NavigationContentDescription { get; set; }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public void SetNavigationIcon(int resId) => NavigationIcon = resId == 0 ? null : Resources.GetDrawable(resId);

        public void SetNavigationOnClickListener(View.IOnClickListener listener) => _navigationListener = listener;

        private View.IOnClickListener _navigationListener;

        public void SetTitle(int resId) => Title = Resources.GetString(resId);

        /// <summary>A tap on the navigation (Up / drawer) button.</summary>
        public void PerformNavigationClick()
        {
            // Both the event and the listener run here; in Xamarin.Android the event uses the same
            // single click-listener slot, so setting one replaces the other.
            NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));
            _navigationListener?.OnClick(this);
        }

        internal bool HasNavigationHandler => NavigationClick != null || _navigationListener != null;

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view)
            {
                View = view;
            }

            public View View { get; }
        }
    }
}
