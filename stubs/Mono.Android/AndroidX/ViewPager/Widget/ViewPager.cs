// Stand-in for AndroidX.ViewPager (Android host): ViewPager and PagerAdapter. The pager instantiates the current page
// and its neighbours (OffscreenPageLimit) through the adapter and raises the page events when the page changes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event Action DataSetChanged;

        public abstract int Count { get; }

        /// <summary>
        /// Both required methods throw RuntimeException here, while the library throws
        /// UnsupportedOperationException, so a catch for that type misses them.
        /// </summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public virtual float GetPageWidth(int position) => 1f;

        public virtual IParcelable SaveState() => null;

        public virtual void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
        }

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private readonly List<(int Position, Java.Lang.Object Object)> _items = new List<(int, Java.Lang.Object)>();
        private PagerAdapter _adapter;
        private IOnPageChangeListener _onPageChangeListener;
        private IPageTransformer _transformer;
        private int _current;
        private int _offscreenLimit = 1;
        private bool _populating;

        public ViewPager(Context context) : this(context, null)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= OnDataSetChanged;
                    _adapter.StartUpdate(this);
                    foreach (var item in _items)
                        _adapter.DestroyItem(this, item.Position, item.Object);
                    _adapter.FinishUpdate(this);
                    _items.Clear();
                }

                var old = _adapter;
                _adapter = value;
                _current = 0;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += OnDataSetChanged;
                    Populate();
                }

                AdapterChange?.Invoke(this, new AdapterChangeEventArgs(old, value));
            }
        }

        /// <summary>The page shown is kept with the view's state (a fragment's view made again from the back stack shows it again).</summary>
        protected override Android.OS.IParcelable OnSaveInstanceState()
        {
            // Only the position is saved: the adapter's SaveState is never called and no base
            // state is kept, unlike the library's SavedState.
            var state = new Android.OS.Bundle();
            state.PutInt("position", _current);
            return state;
        }

        protected override void OnRestoreInstanceState(Android.OS.IParcelable state)
        {
            // With no adapter set yet the position is lost, since SetCurrentItem returns at once,
            // while the library holds it until an adapter arrives; the adapter's RestoreState is
            // not called.
            if (state is Android.OS.Bundle bundle)
                SetCurrentItem(bundle.GetInt("position"), false);
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, false);
        }

        public int OffscreenPageLimit
        {
            get => _offscreenLimit;
            set
            {
                _offscreenLimit = Math.Max(1, value);
                Populate();
            }
        }

        /// <summary>The view of the page shown now (null when there is none).</summary>
        public View CurrentPageView
        {
            get
            {
                var item = _items.FirstOrDefault(i => i.Position == _current).Object;
                if (item == null)
                    return null;
                for (var i = 0; i < ChildCount; i++)
                    if (_adapter.IsViewFromObject(GetChildAt(i), item))
                        return GetChildAt(i);
                return null;
            }
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        internal event EventHandler<AdapterChangeEventArgs> AdapterChange;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        public void ClearOnPageChangeListeners() => _listeners.Clear();

        public void SetOnPageChangeListener(IOnPageChangeListener listener) => _onPageChangeListener = listener;

        /// <summary>
        /// reverseDrawingOrder is ignored here.
        /// </summary>
        public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer)
        {
            _transformer = transformer;
            Transform();
        }

        /// <summary>Shows the page (a user's swipe uses smoothScroll = true): the pages are made and the page events raised.</summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0)
                return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item == _current && _items.Count > 0)
                return;
            _current = item;
            // Nothing animates: with smoothScroll the state goes to settling and straight back to
            // idle, and PageScrolled is raised once with offset 0 rather than during a scroll as
            // in the library.
            if (smoothScroll)
                RaiseScrollState(ScrollStateSettling);
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            foreach (var l in Listeners())
                l.OnPageSelected(item);
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0f, 0));
            foreach (var l in Listeners())
                l.OnPageScrolled(item, 0f, 0);
            if (smoothScroll)
                RaiseScrollState(ScrollStateIdle);
        }

        private IEnumerable<IOnPageChangeListener> Listeners() =>
            _onPageChangeListener == null ? _listeners.ToArray() : _listeners.Append(_onPageChangeListener).ToArray();

        private void RaiseScrollState(int state)
        {
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(state));
            foreach (var l in Listeners())
                l.OnPageScrollStateChanged(state);
        }

        private void OnDataSetChanged()
        {
            if (_adapter == null)
                return;
            _adapter.StartUpdate(this);
            foreach (var item in _items.ToList())
            {
                // Unlike the library, the current index does not follow a page whose position
                // changed, and no PageSelected is raised for it.
                var position = _adapter.GetItemPosition(item.Object);
                if (position == PagerAdapter.PositionNone)
                {
                    _items.Remove(item);
                    _adapter.DestroyItem(this, item.Position, item.Object);
                }
                else if (position >= 0 && position != item.Position)
                {
                    _items[_items.IndexOf(item)] = (position, item.Object);
                }
            }

            _adapter.FinishUpdate(this);
            _current = Math.Clamp(_current, 0, Math.Max(0, _adapter.Count - 1));
            Populate();
        }

        private void Populate()
        {
            if (_adapter == null || _populating)
                return;
            _populating = true;
            try
            {
                // A count that changed without NotifyDataSetChanged is not checked here; the
                // library throws IllegalStateException.
                var count = _adapter.Count;
                _adapter.StartUpdate(this);
                var first = Math.Max(0, _current - _offscreenLimit);
                var last = Math.Min(count - 1, _current + _offscreenLimit);
                foreach (var item in _items.Where(i => i.Position < first || i.Position > last).ToList())
                {
                    _items.Remove(item);
                    _adapter.DestroyItem(this, item.Position, item.Object);
                }

                if (count > 0 && _items.All(i => i.Position != _current))
                    _items.Add((_current, _adapter.InstantiateItem(this, _current)));
                for (var p = first; p <= last; p++)
                    if (_items.All(i => i.Position != p))
                        _items.Add((p, _adapter.InstantiateItem(this, p)));
                var current = _items.FirstOrDefault(i => i.Position == _current);
                _adapter.SetPrimaryItem(this, _current, current.Object);
                _adapter.FinishUpdate(this);
            }
            finally
            {
                _populating = false;
            }

            Transform();
        }

        private void Transform()
        {
            if (_transformer == null || _adapter == null)
                return;
            foreach (var item in _items)
                for (var i = 0; i < ChildCount; i++)
                    if (_adapter.IsViewFromObject(GetChildAt(i), item.Object))
                        _transformer.TransformPage(GetChildAt(i), item.Position - _current);
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        public interface IPageTransformer : IJavaObject
        {
            void TransformPage(View page, float position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }

            public float PositionOffset { get; }

            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; }
        }

        internal class AdapterChangeEventArgs : EventArgs
        {
            public AdapterChangeEventArgs(PagerAdapter oldAdapter, PagerAdapter newAdapter)
            {
                OldAdapter = oldAdapter;
                NewAdapter = newAdapter;
            }

            public PagerAdapter OldAdapter { get; }

            public PagerAdapter NewAdapter { get; }
        }
    }
}
