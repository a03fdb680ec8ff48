/*
 * Extension methods that change options-menu items by id, or every item at once.
 */
using Android.Views;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// Options-menu helpers; an item the menu does not hold is skipped.
    /// </summary>
    public static class MenuExtensions
    {
        public static void TranslateItem(this IMenu menu, int itemId, string title)
        {
            menu?.FindItem(itemId)?.SetTitle(title);
        }

        public static void SetItemVisible(this IMenu menu, int itemId, bool visible)
        {
            menu?.FindItem(itemId)?.SetVisible(visible);
        }

        public static void SetItemsVisible(this IMenu menu, bool visible)
        {
            // Walks every item by index, 0 to Size() - 1, and needs a non-null menu.
            for (var i = 0; i < menu.Size(); i++)
                menu.GetItem(i).SetVisible(visible);
        }

        public static void ToggleIsChecked(this IMenuItem item)
        {
            // Checked becomes unchecked and unchecked becomes checked.
            item.SetChecked(!item.IsChecked);
        }
    }
}
