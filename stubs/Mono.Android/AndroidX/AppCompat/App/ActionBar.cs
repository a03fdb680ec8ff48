// Stand-in for AndroidX.AppCompat (Android host): ActionBar, over a Toolbar or the window's own title.
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        private readonly AppCompatActivity _activity;
        private readonly Toolbar _toolbar;
        private string _title;

        internal ActionBar(AppCompatActivity activity, Toolbar toolbar)
        {
            _activity = activity;
            _toolbar = toolbar;
        }

        /// <summary>The title (the toolbar's title when there is one).</summary>
        public string Title
        {
            get => _toolbar != null ? _toolbar.Title : _title ?? _activity.Title;
            set
            {
                if (_toolbar != null)
                    _toolbar.Title = value;
                else
                    _title = value;
            }
        }

        public string Subtitle
        {
            get => _toolbar?.Subtitle;
            set
            {
                if (_toolbar != null)
                    _toolbar.Subtitle = value;
            }
        }

        public bool IsShowing { get; private set; } = true;

        public float Elevation { get; set; }

        internal bool HomeAsUp { get; private set; }

        public Drawable HomeAsUpIndicator { get; private set; }

        public Drawable BackgroundDrawable { get; private set; }

        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
            if (_toolbar != null && showHomeAsUp && _toolbar.NavigationIcon == null)
                _toolbar.NavigationIcon = HomeAsUpIndicator ?? new Drawable();
            if (_toolbar != null && !showHomeAsUp)
                _toolbar.NavigationIcon = null;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        /// <summary>
        /// The three display-option setters here have empty bodies, so the title and home icon stay
        /// as they are; AppCompat changes what the bar shows.
        /// </summary>
        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }

        public void SetHomeAsUpIndicator(int resId) => SetHomeAsUpIndicator(resId == 0 ? null : _activity.Resources.GetDrawable(resId));

        public void SetHomeAsUpIndicator(Drawable indicator)
        {
            HomeAsUpIndicator = indicator;
            if (_toolbar != null && HomeAsUp)
                _toolbar.NavigationIcon = indicator ?? new Drawable();
        }

        public void SetTitle(int resId) => Title = _activity.Resources.GetString(resId);

        public void Show() => IsShowing = true;

        /// <summary>
        /// Hide and Show only flip IsShowing here and no view is hidden, while AppCompat takes the
        /// bar off screen.
        /// </summary>
        public void Hide() => IsShowing = false;
    }
}
