// Stand-in for Mono.Android (Android host): ViewGroup holds child views; attaching to/detaching from the window
// goes down the tree.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);
    }

    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            child.Parent = this;
            // An index above the child count appends the child here, whereas Android throws
            // IndexOutOfBoundsException.
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            OnViewAdded(child);
            if (IsAttachedToWindow)
                child.DispatchAttached(true);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            _children.RemoveAt(index);
            child.DispatchAttached(false);
            child.Parent = null;
            OnViewRemoved(child);
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            while (_children.Count > 0)
                RemoveViewAt(_children.Count - 1);
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>Layout parameters from the child's XML attributes (layout_width/height, margins).</summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }

            return null;
        }

        internal override View FindWithTag(Java.Lang.Object tag)
        {
            if (Equals(Tag, tag))
                return this;
            foreach (var child in _children)
            {
                var found = child.FindWithTag(tag);
                if (found != null)
                    return found;
            }

            return null;
        }

        internal override void DispatchAttached(bool attached)
        {
            if (IsAttachedToWindow == attached)
                return;
            if (!attached)
                foreach (var child in _children.ToArray())
                    child.DispatchAttached(false);
            base.DispatchAttached(attached);
            if (attached)
                foreach (var child in _children.ToArray())
                    child.DispatchAttached(true);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = Size(AndroidAttr(attrs, "layout_width"));
                Height = Size(AndroidAttr(attrs, "layout_height"));
            }

            public int Width { get; set; }

            public int Height { get; set; }

            /// <summary>
            /// A missing layout_width or layout_height gives WrapContent in this stub, while
            /// Android throws a RuntimeException asking for the attribute.
            /// </summary>
            private static int Size(string value) => value switch
            {
                null or "wrap_content" => WrapContent,
                "match_parent" or "fill_parent" => MatchParent,
                _ => int.TryParse(value, out var n) ? n : Dim(value)
            };
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var margin = AndroidAttr(attrs, "layout_margin");
                // Here a side's own margin attribute wins over layout_margin, and start and end
                // stand in for left and right. In Android, a layout_margin that is set overrides
                // every side's own attribute.
                LeftMargin = Dim(AndroidAttr(attrs, "layout_marginLeft") ?? AndroidAttr(attrs, "layout_marginStart") ?? margin);
                RightMargin = Dim(AndroidAttr(attrs, "layout_marginRight") ?? AndroidAttr(attrs, "layout_marginEnd") ?? margin);
                TopMargin = Dim(AndroidAttr(attrs, "layout_marginTop") ?? margin);
                BottomMargin = Dim(AndroidAttr(attrs, "layout_marginBottom") ?? margin);
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            /// <summary>
            /// Start and end margins are only aliases of left and right here, whatever the layout
            /// direction. Android stores them apart and resolves them for right-to-left layouts.
            /// </summary>
            public int MarginStart
            {
                get => LeftMargin;
                set => LeftMargin = value;
            }

            public int MarginEnd
            {
                get => RightMargin;
                set => RightMargin = value;
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
