// Stand-in for Mono.Android (Android host): menus (IMenu/IMenuItem) and MenuInflater reading res/menu/<name>.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8
    }

    [Flags]
    public enum MenuPerformFlags
    {
        None = 0,
        PerformNoClose = 1
    }

    public interface IMenu : IJavaObject
    {
        bool HasVisibleItems { get; }

        IMenuItem Add(string title);

        IMenuItem Add(int groupId, int itemId, int order, string title);

        ISubMenu AddSubMenu(string title);

        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        int Size();

        void Clear();

        void Close();

        void RemoveItem(int id);

        void SetGroupVisible(int group, bool visible);

        void SetGroupEnabled(int group, bool enabled);

        void SetGroupCheckable(int group, bool checkable, bool exclusive);

        /// <summary>Selects the item with that id, as a tap on it would.</summary>
        bool PerformIdentifierAction(int id, MenuPerformFlags flags);
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        int GroupId { get; }

        int Order { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        bool IsCheckable { get; }

        bool IsChecked { get; }

        bool IsActionViewExpanded { get; }

        bool HasSubMenu { get; }

        ISubMenu SubMenu { get; }

        View ActionView { get; }

        Drawable Icon { get; }

        IMenuItem SetTitle(string title);

        IMenuItem SetTitle(Java.Lang.ICharSequence title);

        IMenuItem SetTitle(int title);

        IMenuItem SetVisible(bool visible);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetCheckable(bool checkable);

        IMenuItem SetChecked(bool @checked);

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetIcon(Drawable icon);

        IMenuItem SetActionView(View view);

        IMenuItem SetActionView(int resId);

        void SetShowAsAction(ShowAsAction actionEnum);

        bool ExpandActionView();

        bool CollapseActionView();

        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
    }

    public interface IMenuItemOnActionExpandListener : IJavaObject
    {
        bool OnMenuItemActionCollapse(IMenuItem item);

        bool OnMenuItemActionExpand(IMenuItem item);
    }

    /// <summary>The menu object of an options menu, action mode, toolbar or navigation view.</summary>
    internal class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();

        internal Menu(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        /// <summary>What selecting an item does (the owner's OnOptionsItemSelected, OnActionItemClicked ...).</summary>
        internal Func<IMenuItem, bool> Callback { get; set; }

        internal IReadOnlyList<MenuItem> Items => _items;

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            var index = _items.FindIndex(i => i.Order > order);
            _items.Insert(index < 0 ? _items.Count : index, item);
            return item;
        }

        public ISubMenu AddSubMenu(string title) => AddSubMenu(0, 0, 0, title);

        public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
        {
            var item = (MenuItem)Add(groupId, itemId, order, title);
            item.Sub = new SubMenu(Context, item) { Callback = i => Callback?.Invoke(i) == true };
            return item.Sub;
        }

        /// <summary>The item with that id, in this menu or its submenus.</summary>
        public IMenuItem FindItem(int id)
        {
            foreach (var item in _items)
            {
                if (item.ItemId == id)
                    return item;
                if (item.Sub?.FindItem(id) is { } found)
                    return found;
            }

            return null;
        }

        public IMenuItem GetItem(int index) => _items[index];

        public int Size() => _items.Count;

        public void Clear() => _items.Clear();

        /// <summary>
        /// Does nothing in this stub; on Android, Close closes the menu if it is open.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Removes every item with that id, while Android's MenuBuilder removes only the first one
        /// it finds.
        /// </summary>
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);

        public void SetGroupVisible(int group, bool visible) => _items.Where(i => i.GroupId == group).ToList().ForEach(i => i.SetVisible(visible));

        public void SetGroupEnabled(int group, bool enabled) => _items.Where(i => i.GroupId == group).ToList().ForEach(i => i.SetEnabled(enabled));

        public void SetGroupCheckable(int group, bool checkable, bool exclusive)
        {
            foreach (var item in _items.Where(i => i.GroupId == group))
            {
                item.SetCheckable(checkable);
                item.Exclusive = exclusive;
            }
        }

        /// <summary>
        /// The flags are ignored here; on Android, PerformNoClose keeps the menu open after the
        /// action.
        /// </summary>
        public bool PerformIdentifierAction(int id, MenuPerformFlags flags) => FindItem(id) is MenuItem item && item.Invoke();

        public override string ToString() => string.Join(", ", _items.Where(i => i.IsVisible).Select(i => i.ToString()));
    }

    internal sealed class SubMenu : Menu, ISubMenu
    {
        internal SubMenu(Context context, IMenuItem item) : base(context)
        {
            Item = item;
        }

        public IMenuItem Item { get; }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly Menu _menu;
        private IMenuItemOnActionExpandListener _expandListener;
        private bool _checked;

        internal MenuItem(Menu menu, int groupId, int itemId, int order, string title)
        {
            _menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            Title = title;
        }

        public int ItemId { get; }

        public int GroupId { get; }

        public int Order { get; }

        public string Title { get; private set; }

        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;

        public bool IsCheckable { get; private set; }

        internal bool Exclusive { get; set; }

        public bool IsChecked => _checked;

        public bool IsActionViewExpanded { get; private set; }

        public bool HasSubMenu => Sub != null;

        public ISubMenu SubMenu => Sub;

        internal SubMenu Sub { get; set; }

        public View ActionView { get; private set; }

        internal bool CollapsesActionView { get; set; }

        public ShowAsAction ShowAsAction { get; private set; }

        public Drawable Icon { get; private set; }

        internal int IconId { get; private set; }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

        public IMenuItem SetTitle(int title) => SetTitle(_menu.Context.Resources.GetString(title));

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetCheckable(bool checkable)
        {
            IsCheckable = checkable;
            return this;
        }

        /// <summary>Checks the item; in an exclusive group the others are unchecked.</summary>
        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && Exclusive)
                foreach (var other in _menu.Items.Where(i => i != this && i.GroupId == GroupId))
                    other._checked = false;
            _checked = @checked;
            return this;
        }

        /// <summary>
        /// Only the id is kept, and Icon then reads null. On Android, Icon loads the drawable from
        /// that id.
        /// </summary>
        public IMenuItem SetIcon(int iconRes)
        {
            IconId = iconRes;
            Icon = null;
            return this;
        }

        public IMenuItem SetIcon(Drawable icon)
        {
            Icon = icon;
            return this;
        }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From(_menu.Context).Inflate(resId, null));

        /// <summary>
        /// No check is made here. Android throws IllegalArgumentException when IfRoom and Always
        /// are both set, since they exclude each other.
        /// </summary>
        public void SetShowAsAction(ShowAsAction actionEnum)
        {
            ShowAsAction = actionEnum;
            CollapsesActionView = actionEnum.HasFlag(ShowAsAction.CollapseActionView);
        }

        /// <summary>Asks the expand listener (which may refuse), then expands the action view.</summary>
        public bool ExpandActionView()
        {
            if (ActionView == null || !CollapsesActionView || IsActionViewExpanded)
                return false;
            if (_expandListener != null && !_expandListener.OnMenuItemActionExpand(this))
                return false;
            IsActionViewExpanded = true;
            (ActionView as ICollapsibleActionView)?.OnActionViewExpanded();
            return true;
        }

        public bool CollapseActionView()
        {
            if (!IsActionViewExpanded)
                return false;
            if (_expandListener != null && !_expandListener.OnMenuItemActionCollapse(this))
                return false;
            IsActionViewExpanded = false;
            (ActionView as ICollapsibleActionView)?.OnActionViewCollapsed();
            return true;
        }

        /// <summary>Collapses without asking the listener (a menu being cleared does this).</summary>
        internal void CollapseQuietly()
        {
            IsActionViewExpanded = false;
            (ActionView as ICollapsibleActionView)?.OnActionViewCollapsed();
        }

        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener)
        {
            _expandListener = listener;
            return this;
        }

        /// <summary>A tap on the item: the menu's callback; an item with a collapsible action view expands.</summary>
        internal bool Invoke()
        {
            if (!IsEnabled || !IsVisible)
                return false;
            if (Sub != null)
                return true;
            if (_menu.Callback?.Invoke(this) == true)
                return true;
            if (ActionView != null && CollapsesActionView)
                return ExpandActionView();
            return false;
        }

        public override string ToString() => Title ?? ("#" + ItemId);
    }

    /// <summary>An action view that knows when its menu item expands and collapses (SearchView).</summary>
    public interface ICollapsibleActionView : IJavaObject
    {
        void OnActionViewExpanded();

        void OnActionViewCollapsed();
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        /// <summary>Adds the items of res/menu/&lt;name&gt;.xml to the menu.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var root = ResourceTable.LoadXml(menuRes, "menu");
            AddItems(root, menu, 0, null);
        }

        private void AddItems(XElement parent, IMenu menu, int groupId, XElement group)
        {
            foreach (var element in parent.Elements())
            {
                if (element.Name.LocalName == "group")
                {
                    AddItems(element, menu, Id(element), element);
                    if (Attr(element, "checkableBehavior") is { } behavior && behavior != "none")
                        menu.SetGroupCheckable(Id(element), true, behavior == "single");
                    continue;
                }

                if (element.Name.LocalName != "item")
                    continue;
                var order = int.TryParse(Attr(element, "orderInCategory"), out var o) ? o : 0;
                var title = Resources.Unescape(Attr(element, "title"));
                var subMenu = element.Element(element.Name.Namespace + "menu") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "menu");
                IMenuItem item;
                if (subMenu != null)
                {
                    var sub = ((Menu)menu).AddSubMenu(groupId, Id(element), order, title);
                    item = sub.Item;
                    AddItems(subMenu, sub, 0, null);
                }
                else
                {
                    item = menu.Add(groupId, Id(element), order, title);
                }

                // Here the item's value and its group's value are combined with AND. Android's
                // MenuInflater uses the group's value only as the default, so an item's own
                // android:visible or android:enabled wins over it.
                item.SetVisible(Attr(element, "visible") != "false" && (group == null || Attr(group, "visible") != "false"));
                item.SetEnabled(Attr(element, "enabled") != "false" && (group == null || Attr(group, "enabled") != "false"));
                if (Attr(element, "checkable") == "true")
                    item.SetCheckable(true);
                if (Attr(element, "checked") == "true")
                    item.SetChecked(true);
                var icon = Raw(element, "icon");
                if (icon != null)
                    item.SetIcon(ResourceTable.IdOfReference(icon));
                var show = Attr(element, "showAsAction");
                if (show != null)
                    item.SetShowAsAction(show.Split('|').Aggregate(ShowAsAction.Never, (acc, s) => acc | s.Trim() switch
                    {
                        "ifRoom" => ShowAsAction.IfRoom,
                        "always" => ShowAsAction.Always,
                        "withText" => ShowAsAction.WithText,
                        "collapseActionView" => ShowAsAction.CollapseActionView,
                        _ => ShowAsAction.Never
                    }));
                var viewClass = Attr(element, "actionViewClass");
                if (viewClass != null)
                {
                    // When the class cannot be created, Android's MenuInflater logs a warning and
                    // sets no action view, while this stub throws.
                    var type = LayoutInflater.ResolveViewType(viewClass) ?? throw new InflateException("Menu action view class not found: " + viewClass);
                    item.SetActionView((View)Activator.CreateInstance(type, _context));
                }

                var layout = Raw(element, "actionLayout");
                if (layout != null)
                    item.SetActionView(ResourceTable.IdOfReference(layout));
            }
        }

        private static int Id(XElement element) => Raw(element, "id") is { } id ? ResourceTable.IdOfReference(id) : 0;

        private static string Raw(XElement element, string name) =>
            (string)element.Attribute(XName.Get(name, ResourceTable.AndroidNs)) ?? (string)element.Attribute(XName.Get(name, ResourceTable.AutoNs));

        private static string Attr(XElement element, string name) => ResourceTable.Resolve(Raw(element, name));
    }
}
