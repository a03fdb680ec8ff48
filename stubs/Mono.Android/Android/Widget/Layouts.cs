// Stand-in for Mono.Android (Android host): layout containers (LinearLayout, FrameLayout, ScrollView, TableRow,
// ViewAnimator/ViewSwitcher). They hold children; there is no measuring.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// LinearLayout and FrameLayout build their LayoutParams from XML attributes, and ViewAnimator
    /// shows one child by setting the rest to Gone.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : this(context, null, 0, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Orientation = AndroidAttr(attrs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public float WeightSum { get; set; }

        /// <summary>
        /// Gravity starts at 0 here, where Android's LinearLayout starts at Start and Top.
        /// </summary>
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal ? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                // Only layout_weight is read, so Gravity stays -1; Android also reads
                // layout_gravity.
                Weight = float.TryParse(AndroidAttr(attrs, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var w) ? w : 0f;
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : this(context, null, 0, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            /// <summary>
            /// layout_gravity is not read here, so Gravity stays -1, where Android takes it from
            /// the XML.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : this(context, null)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ScrollY { get; private set; }

        /// <summary>
        /// x is ignored and y is stored unclamped, and SmoothScrollTo jumps at once; Android clamps
        /// to the scroll range and animates.
        /// </summary>
        public void ScrollTo(int x, int y) => ScrollY = y;

        public void SmoothScrollTo(int x, int y) => ScrollY = y;
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : this(context, null)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : this(context, null)
        {
        }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;
        }
    }

    /// <summary>Shows one child at a time: the others are Gone.</summary>
    public class ViewAnimator : FrameLayout
    {
        private int _displayed;

        public ViewAnimator(Context context) : this(context, null)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int DisplayedChild
        {
            get => _displayed;
            set
            {
                _displayed = ChildCount == 0 ? 0 : value >= ChildCount ? 0 : value < 0 ? ChildCount - 1 : value;
                for (var i = 0; i < ChildCount; i++)
                    GetChildAt(i).Visibility = i == _displayed ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public View CurrentView => GetChildAt(_displayed);

        public Android.Views.Animations.Animation InAnimation { get; set; }

        public Android.Views.Animations.Animation OutAnimation { get; set; }

        public void SetInAnimation(Context context, int resourceId) => InAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(context, resourceId);

        public void SetOutAnimation(Context context, int resourceId) => OutAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(context, resourceId);

        public virtual void ShowNext() => DisplayedChild = _displayed + 1;

        public virtual void ShowPrevious() => DisplayedChild = _displayed - 1;

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            // Android moves its displayed index up when a child goes in at or before it; here
            // _displayed stays, so CurrentView can change and a child added at that index is shown
            // too.
            child.Visibility = ChildCount == 1 || IndexOfChild(child) == _displayed ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    public class ViewSwitcher : ViewAnimator
    {
        public ViewSwitcher(Context context) : this(context, null)
        {
        }

        public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
