// Stand-in for Google.Android.Material (Android host): NavigationView, the drawer's menu (app:menu) and header.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        private readonly List<View> _headers = new List<View>();
        private Menu _menu;

        public NavigationView(Context context) : this(context, null)
        {
        }

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var menu = attrs?.GetAttributeValue(ResourceTable.AutoNs, "menu");
            if (menu != null)
                InflateMenu(ResourceTable.IdOfReference(menu));
            var header = attrs?.GetAttributeValue(ResourceTable.AutoNs, "headerLayout");
            if (header != null)
                InflateHeaderView(ResourceTable.IdOfReference(header));
        }

        protected NavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IMenu Menu => _menu ??= new Menu(Context) { Callback = OnItemSelected };

        public int HeaderCount => _headers.Count;

        public IMenuItem CheckedItem { get; private set; }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        public View InflateHeaderView(int res)
        {
            var view = LayoutInflater.From(Context).Inflate(res, this, false);
            AddHeaderView(view);
            return view;
        }

        public void AddHeaderView(View view)
        {
            _headers.Add(view);
            AddView(view);
        }

        /// <summary>
        /// An index out of range throws here; the library returns null.
        /// </summary>
        public View GetHeaderView(int index) => _headers[index];

        public void SetCheckedItem(int id)
        {
            var item = Menu.FindItem(id);
            if (item == null)
                return;
            // The item checked before stays checked here, while the library unchecks it when
            // another is checked; the same holds for a tap handled below.
            item.SetChecked(true);
            CheckedItem = item;
        }

        /// <summary>A tap on a menu item: the listeners are told; if one takes it, a checkable item becomes the checked one.</summary>
        private bool OnItemSelected(IMenuItem item)
        {
            var handled = false;
            if (NavigationItemSelected != null)
            {
                var args = new NavigationItemSelectedEventArgs(true, item);
                NavigationItemSelected(this, args);
                handled = args.Handled;
            }

            if (handled && item.IsCheckable)
            {
                item.SetChecked(true);
                CheckedItem = item;
            }

            return handled;
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }

            public IMenuItem MenuItem { get; }
        }
    }
}
