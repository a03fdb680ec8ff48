/*
 * Messenger message that announces a new sort column, grouping column and sort order for one list
 * type. The args are read-only once built, so every change needs a new message.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class SortingGroupingSelectionUpdatedEvent : MvxMessage
    {
        public SortingGroupingSelectionUpdatedEvent(object sender, SortingGroupingSelectionEventArgs args) : base(sender)
        {
            Args = args;
        }
        
        public SortingGroupingSelectionEventArgs Args { get; }
    }
    
    public class SortingGroupingSelectionEventArgs
    {

        /// <summary>
        /// Arguments go in this order: sorting column, grouping column, sort order, list type. This
        /// differs from the order in which the properties are declared below.
        /// </summary>
        public SortingGroupingSelectionEventArgs(ListSortingColumn listSortingColumn, ListGroupingColumn listGroupingColumn, ListSortOrder listSortOrder, ListType listType)
        {
            ListSortingColumn = listSortingColumn;
            ListGroupingColumn = listGroupingColumn;
            ListSortOrder = listSortOrder;
            ListType = listType;
        }
        
        public ListGroupingColumn ListGroupingColumn { get; }
        
        public ListSortingColumn ListSortingColumn { get; }
        
        public ListSortOrder ListSortOrder { get; }
        
        public ListType ListType { get; }
    }
}
