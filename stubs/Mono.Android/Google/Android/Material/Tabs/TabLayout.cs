// Stand-in for Google.Android.Material (Android host): TabLayout, tabs that follow a ViewPager (titles from the
// adapter; selecting a tab shows its page and the other way round).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayout : HorizontalScrollView
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        public const int GravityFill = 0;
        public const int GravityCenter = 1;

        private readonly List<Tab> _tabs = new List<Tab>();
        private readonly LinearLayout _strip;
        private AndroidX.ViewPager.Widget.ViewPager _pager;
        private Tab _selected;
        private bool _syncing;

        public TabLayout(Context context) : this(context, null)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _strip = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            AddView(_strip);
        }

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition => _selected?.Position ?? -1;

        public int TabMode { get; set; } = ModeFixed;

        public int TabGravity { get; set; } = GravityFill;

        public Tab NewTab() => new Tab(this);

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count == 0);

        public void AddTab(Tab tab, bool setSelected)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            _strip.AddView(tab.View);
            if (setSelected)
                SelectTab(tab);
        }

        public void RemoveAllTabs()
        {
            _tabs.Clear();
            _strip.RemoveAllViews();
            _selected = null;
        }

        /// <summary>One tab per page (its title from GetPageTitle); the tab and the current page follow each other.</summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) => SetupWithViewPager(viewPager, true);

        /// <summary>
        /// autoRefresh is ignored: tabs are made once here, while the library rebuilds them when
        /// the adapter's data or the pager's adapter changes.
        /// </summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh)
        {
            if (_pager != null)
                _pager.PageSelected -= OnPageSelected;
            _pager = viewPager;
            RemoveAllTabs();
            if (viewPager == null)
                return;
            viewPager.PageSelected += OnPageSelected;
            var adapter = viewPager.Adapter;
            if (adapter == null)
                return;
            for (var i = 0; i < adapter.Count; i++)
                AddTab(NewTab().SetText(adapter.GetPageTitle(i)), false);
            if (_tabs.Count > 0)
                SelectTab(_tabs[Math.Min(viewPager.CurrentItem, _tabs.Count - 1)]);
        }

        /// <summary>
        /// No tab selected, unselected or reselected events are raised here, unlike the library's
        /// listeners.
        /// </summary>
        internal void SelectTab(Tab tab)
        {
            if (tab == _selected)
                return;
            _selected = tab;
            if (tab == null)
                return;
            if (_pager != null && !_syncing)
            {
                _syncing = true;
                try
                {
                    _pager.SetCurrentItem(tab.Position, true);
                }
                finally
                {
                    _syncing = false;
                }
            }
        }

        private void OnPageSelected(object sender, AndroidX.ViewPager.Widget.ViewPager.PageSelectedEventArgs e)
        {
            if (_syncing)
                return;
            _syncing = true;
            try
            {
                SelectTab(GetTabAt(e.Position));
            }
            finally
            {
                _syncing = false;
            }
        }

        public sealed class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;
            private readonly TextView _view;

            internal Tab(TabLayout parent)
            {
                _parent = parent;
                _view = new TextView(parent.Context) { Clickable = true };
                _view.Click += (s, e) => Select();
            }

            public int Position { get; internal set; }

            public string Text => _view.Text;

            public Drawable Icon { get; private set; }

            public Java.Lang.Object Tag { get; set; }

            public bool IsSelected => _parent._selected == this;

            internal TextView View => _view;

            public Tab SetText(string text)
            {
                _view.Text = text ?? string.Empty;
                return this;
            }

            public Tab SetIcon(int resId)
            {
                // The icon is only stored; the tab's view shows just the text.
                Icon = resId == 0 ? null : _parent.Resources.GetDrawable(resId);
                return this;
            }

            public Tab SetIcon(Drawable icon)
            {
                Icon = icon;
                return this;
            }

            public void Select() => _parent.SelectTab(this);
        }
    }
}
