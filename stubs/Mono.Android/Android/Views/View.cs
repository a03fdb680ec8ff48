// Stand-in for Mono.Android (Android host): View, the base of the view tree. Holds its state and raises its
// events (Click, Touch, LongClick, FocusChange); it measures and draws nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    [Register("android/view/View")]
    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;
        private static int _nextGeneratedId = 1;

        private readonly Dictionary<int, Java.Lang.Object> _keyedTags = new Dictionary<int, Java.Lang.Object>();
        private EventHandler _click;
        private ViewStates _visibility;
        private bool _enabled = true;
        private bool _attached;

        public View(Context context) : this(context, null, 0, 0)
        {
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
            Context = context;
            Id = NoId;
            if (attrs == null)
                return;
            var id = attrs.GetAttributeValue(ResourceTable.AndroidNs, "id");
            if (id != null)
                Id = ResourceTable.IdOfReference(id);
            _visibility = AndroidAttr(attrs, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            _enabled = AndroidAttr(attrs, "enabled") != "false";
            ContentDescription = AndroidAttr(attrs, "contentDescription");
            if (AndroidAttr(attrs, "clickable") is { } clickable)
                Clickable = clickable == "true";
            if (AndroidAttr(attrs, "tag") is { } tag)
                Tag = new Java.Lang.String(tag);
            // Here the individual padding attributes win over android:padding. On Android,
            // android:padding, when set, overrides all four of them.
            var padding = AndroidAttr(attrs, "padding");
            PaddingLeft = Dim(AndroidAttr(attrs, "paddingLeft") ?? AndroidAttr(attrs, "paddingStart") ?? padding);
            PaddingRight = Dim(AndroidAttr(attrs, "paddingRight") ?? AndroidAttr(attrs, "paddingEnd") ?? padding);
            PaddingTop = Dim(AndroidAttr(attrs, "paddingTop") ?? padding);
            PaddingBottom = Dim(AndroidAttr(attrs, "paddingBottom") ?? padding);
            var background = attrs.GetAttributeValue(ResourceTable.AndroidNs, "background");
            if (background != null)
                Background = DrawableOf(context, background);
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Context = Android.App.HostDevice.Application;
            Id = NoId;
        }

        public Context Context { get; }

        public virtual int Id { get; set; }

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p)
                    v = p;
                return v;
            }
        }

        public Java.Lang.Object Tag { get; set; }

        public ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        /// <summary>True when this view and its parents are visible.</summary>
        public bool IsShown => _visibility == ViewStates.Visible && (Parent == null ? _attached : Parent is View p && p.IsShown);

        public virtual bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                Invalidate();
            }
        }

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        /// <summary>
        /// True by default here, whereas a plain Android View is not focusable until it is made so.
        /// </summary>
        public bool Focusable { get; set; } = true;

        public bool FocusableInTouchMode { get; set; }

        public bool IsFocused { get; private set; }

        public virtual bool Selected { get; set; }

        public bool Activated { get; set; }

        public bool Pressed { get; set; }

        public string ContentDescription { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public float Alpha { get; set; } = 1f;

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public float Rotation { get; set; }

        public float RotationX { get; set; }

        public float RotationY { get; set; }

        public float Elevation { get; set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        /// <summary>The laid-out width; nothing is laid out here, so 0 unless the host calls Layout().</summary>
        public int Width => Right - Left;

        public int Height => Bottom - Top;

        /// <summary>
        /// Here the measured size is the same as the laid-out size. On Android, the measured size
        /// comes from Measure and can differ from the final layout.
        /// </summary>
        public int MeasuredWidth => Width;

        public int MeasuredHeight => Height;

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public Drawable Background { get; set; }

        public Android.Views.Animations.Animation Animation { get; private set; }

        public bool IsAttachedToWindow => _attached;

        /// <summary>A token for the window the view is attached to (null when detached).</summary>
        public Java.Lang.Object WindowToken { get; private set; }

        public Resources Resources => Context?.Resources ?? Resources.System;

        public event EventHandler Click
        {
            add
            {
                _click += value;
                Clickable = true;
            }
            remove => _click -= value;
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// The first id given out here is 2, and ids never wrap around. Android's GenerateViewId
        /// gives 1 first and wraps back to 1 after its largest id.
        /// </summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref _nextGeneratedId);

        public void SetOnClickListener(IOnClickListener listener)
        {
            _clickListener = listener;
            Clickable = true;
        }

        private IOnClickListener _clickListener;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid);

        public Java.Lang.Object GetTag(int key) => _keyedTags.TryGetValue(key, out var v) ? v : null;

        public void SetTag(int key, Java.Lang.Object tag) => _keyedTags[key] = tag;

        /// <summary>Calls the click listeners (whatever the enabled state, as Android does); true if there was one.</summary>
        public virtual bool PerformClick()
        {
            var handled = _click != null || _clickListener != null;
            _click?.Invoke(this, EventArgs.Empty);
            _clickListener?.OnClick(this);
            return handled;
        }

        public virtual bool PerformLongClick()
        {
            var handler = LongClick;
            if (handler == null)
                return false;
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Touch listeners first; if none handles it, OnTouchEvent (a tap on an enabled clickable view clicks it).</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var handler = Touch;
            if (handler != null && _enabled)
            {
                var args = new TouchEventArgs(true, e);
                handler(this, args);
                if (args.Handled)
                    return true;
            }

            return OnTouchEvent(e);
        }

        /// <summary>
        /// Here any Up event on an enabled clickable view clicks it. Unlike Android, no Down inside
        /// the view is needed first, no pressed state is set, and no long press is ever timed.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable && !LongClickable)
                return false;
            if (_enabled && e.Action == MotionEventActions.Up)
            {
                if (Focusable && FocusableInTouchMode)
                    RequestFocus();
                PerformClick();
            }

            return true;
        }

        /// <summary>
        /// Android also refuses focus to a disabled view and, in touch mode, to a view that is not
        /// focusable in touch mode. This stub checks neither.
        /// </summary>
        public bool RequestFocus()
        {
            if (!Focusable || _visibility != ViewStates.Visible)
                return false;
            if (RootView.FindFocus() is { } old && old != this)
                old.SetFocused(false);
            SetFocused(true);
            return true;
        }

        public void ClearFocus() => SetFocused(false);

        public View FindFocus()
        {
            if (IsFocused)
                return this;
            if (this is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    if (group.GetChildAt(i).FindFocus() is { } f)
                        return f;
            return null;
        }

        private void SetFocused(bool focused)
        {
            if (IsFocused == focused)
                return;
            IsFocused = focused;
        }

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public View FindViewWithTag(Java.Lang.Object tag) => FindWithTag(tag);

        internal virtual View FindWithTag(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;

        public virtual void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        /// <summary>
        /// Does nothing here, whereas Android schedules a layout pass. In this stub, OnLayout runs
        /// only when Layout is called directly.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public bool PostDelayed(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            var (oldW, oldH) = (Width, Height);
            (Left, Top, Right, Bottom) = (l, t, r, b);
            if (changed)
                OnSizeChanged(Width, Height, oldW, oldH);
            OnLayout(changed, l, t, r, b);
        }

        public void GetHitRect(Rect outRect)
        {
            outRect.Left = Left;
            outRect.Top = Top;
            outRect.Right = Right;
            outRect.Bottom = Bottom;
        }

        /// <summary>
        /// Calls only OnDraw, whereas Android's Draw also paints the background, the children and
        /// the scroll bars.
        /// </summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        protected virtual IParcelable OnSaveInstanceState() => null;

        protected virtual void OnRestoreInstanceState(IParcelable state)
        {
        }

        /// <summary>Starts an animation; nothing is drawn, so it ends at once.</summary>
        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation?.RunOn(this);
        }

        public void ClearAnimation() => Animation = null;

        internal void DispatchFinishInflate() => OnFinishInflate();

        internal virtual void DispatchAttached(bool attached)
        {
            if (_attached == attached)
                return;
            _attached = attached;
            WindowToken = attached ? new Java.Lang.Object() : null;
            if (attached)
                OnAttachedToWindow();
            else
                OnDetachedFromWindow();
        }

        internal void SaveHierarchyState(Dictionary<int, IParcelable> container)
        {
            if (Id != NoId && OnSaveInstanceState() is { } state)
                container[Id] = state;
            if (this is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    g.GetChildAt(i).SaveHierarchyState(container);
        }

        internal void RestoreHierarchyState(Dictionary<int, IParcelable> container)
        {
            if (Id != NoId && container.TryGetValue(Id, out var state))
                OnRestoreInstanceState(state);
            if (this is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    g.GetChildAt(i).RestoreHierarchyState(container);
        }

        /// <summary>An android:* attribute with @references resolved.</summary>
        internal static string AndroidAttr(IAttributeSet attrs, string name) => attrs == null ? null : ResourceTable.Resolve(attrs.GetAttributeValue(ResourceTable.AndroidNs, name));

        /// <summary>An app (res-auto) attribute with @references resolved.</summary>
        internal static string AppAttr(IAttributeSet attrs, string name) => attrs == null ? null : ResourceTable.Resolve(attrs.GetAttributeValue(ResourceTable.AutoNs, name));

        internal static int Dim(string value) => string.IsNullOrEmpty(value) ? 0 : (int)Math.Round(ResourceTable.ParseDimension(value));

        internal static Drawable DrawableOf(Context context, string raw)
        {
            if (raw.StartsWith("#", StringComparison.Ordinal))
                return new ColorDrawable(new Color(ResourceTable.ParseColor(raw)));
            var id = ResourceTable.IdOfReference(raw);
            if (id == 0)
                return null;
            ResourceTable.TryGetName(id, out var kind, out _, out _);
            return kind == "color" ? new ColorDrawable(new Color((context?.Resources ?? Resources.System).GetColor(id))) : (context?.Resources ?? Resources.System).GetDrawable(id);
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }
}
