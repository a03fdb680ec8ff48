/*
 * Generic messenger message that carries the item picked in a lookup. Unlike most messages here,
 * its SelectedItem has a public setter.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class LookupSelectionEvent<T>: MvxMessage
    {
        public LookupSelectionEvent(object sender, T selectedItem) : base(sender)
        {
            SelectedItem = selectedItem;
        }
        
        public T SelectedItem { get; set; }
    }
}
