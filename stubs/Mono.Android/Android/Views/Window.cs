// Stand-in for Mono.Android (Android host): Window (decor view with the content frame), window manager, display.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        ActionBar = 8,
        ActionBarOverlay = 9,
        ActionModeOverlay = 10
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 0x2,
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        Secure = 0x2000
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public GravityFlags Gravity { get; set; }

        public float DimAmount { get; set; }

        public int WindowAnimations { get; set; }

        public WindowManagerFlags Flags { get; set; }

        public SoftInput SoftInputMode { get; set; }

        public int X { get; set; }

        public int Y { get; set; }
    }

    /// <summary>
    /// Window is abstract in Android, but this stub can be created directly and builds its own
    /// decor view.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        private readonly Context _context;
        private DecorView _decor;

        public Window(Context context)
        {
            _context = context;
        }

        public Context Context => _context;

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public IWindowManager WindowManager => WindowManagerImpl.Instance;

        /// <summary>The top view of the window; its content frame has id android.R.id.content.</summary>
        public View DecorView => Decor;

        internal DecorView Decor => _decor ??= new DecorView(_context);

        internal bool Attached { get; private set; }

        public int StatusBarColor { get; set; }

        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);

        public void SetBackgroundDrawable(Drawable drawable) => Decor.Background = drawable;

        public void SetBackgroundDrawableResource(int resId) => Decor.SetBackgroundResource(resId);

        public void SetWindowAnimations(int resId) => Attributes.WindowAnimations = resId;

        public View FindViewById(int id) => Decor.FindViewById(id);

        public void SetContentView(View view)
        {
            Decor.Content.RemoveAllViews();
            // The view keeps its own layout parameters here if it has any, whereas Android's
            // SetContentView(View) always gives the content view MatchParent in both directions.
            if (view != null)
                Decor.Content.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public View CurrentFocus => Decor.FindFocus();

        /// <summary>Shows (attaches) or hides (detaches) the window's views.</summary>
        internal void SetAttached(bool attached)
        {
            Attached = attached;
            Decor.DispatchAttached(attached);
        }
    }

    /// <summary>The window's root: a frame holding the content frame (android.R.id.content).</summary>
    internal sealed class DecorView : Android.Widget.FrameLayout
    {
        internal DecorView(Context context) : base(context)
        {
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            AddView(Content, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }

        internal Android.Widget.FrameLayout Content { get; }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();

        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            outMetrics.Density = m.Density;
            outMetrics.ScaledDensity = m.ScaledDensity;
            outMetrics.DensityDpi = m.DensityDpi;
            outMetrics.Xdpi = m.Xdpi;
            outMetrics.Ydpi = m.Ydpi;
            outMetrics.WidthPixels = m.WidthPixels;
            outMetrics.HeightPixels = m.HeightPixels;
        }

        public void GetSize(Point outSize)
        {
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            outSize.X = m.WidthPixels;
            outSize.Y = m.HeightPixels;
        }
    }
}
