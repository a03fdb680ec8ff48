/*
 * Shows work order errors as a list of group headers and error rows, and lets groups collapse or
 * expand. It does this by removing or inserting each header's children in the bound
 * ObservableCollection. Per-item change notifications are paused during the edit, and the recycler
 * view gets one range notification at the end.
 */
using System.Collections.ObjectModel;
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class WorkOrderErrorsAdapter : MxpRecyclerAdapter
    {
        /// <summary>
        /// GetItemViewType returns one of these, and InflateViewForHolder reads it back to pick the
        /// header or error layout.
        /// </summary>
        private const int GroupType = 0;
        private const int ErrorType = 1;

        public WorkOrderErrorsAdapter()
        {
        }

        public WorkOrderErrorsAdapter(IMvxAndroidBindingContext context) : base(context)
        {
        }

        public override int GetItemViewType(int position)
        {
            if (!IsShowingEmptyView)
            {
                var item = (WorkOrderErrorItemViewModel) ItemsSource.ElementAt(position);
                var type = ErrorType;

                // Any item with a non-null GroupType is shown as a header, whatever its other
                // values.
                if (item.GroupType != null)
                {
                    type = GroupType;
                }

                return type;
            }

            return base.GetItemViewType(position);
        }

        /// <summary>
        /// Assumes the header's GroupCount children are shown directly after it. The loop always
        /// removes at counter + 1, so the next child moves into that slot: a header at position 4
        /// with GroupCount 3 loses positions 5, 6 and 7, then NotifyItemRangeRemoved(5, 3) is sent.
        /// </summary>
        public void CollapseGroup(WorkOrderErrorItemViewModel groupHeader)
        {
            PauseNotifyCollectionChanged = true;
            var counter = ItemsSource.GetPosition(groupHeader);

            for (var x = 1; x <= groupHeader.GroupCount; x++)
            {
                Errors.RemoveAt(counter + 1);
            }

            PauseNotifyCollectionChanged = false;

            NotifyItemRangeRemoved(counter + 1, groupHeader.GroupCount);
        }

        /// <summary>
        /// GroupChildren must hold at least GroupCount items. For a header at 4 with GroupCount 3,
        /// children 0, 1 and 2 are inserted at 5, 6 and 7, then NotifyItemRangeInserted(5, 3) is
        /// sent.
        /// </summary>
        public void ExpandGroup(WorkOrderErrorItemViewModel groupHeader)
        {
            // Pausing stops the collection's own notifications during the loop, so the adapter
            // sees one range change instead of one per row.
            PauseNotifyCollectionChanged = true;
            var counter = ItemsSource.GetPosition(groupHeader);

            for (var x = 1; x <= groupHeader.GroupCount; x++)
            {
                Errors.Insert(counter + x, groupHeader.GroupChildren[x - 1]);
            }

            PauseNotifyCollectionChanged = false;

            NotifyItemRangeInserted(counter + 1, groupHeader.GroupCount);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                var layout = viewType == GroupType
                    ? Resource.Layout.work_order_errors_item_group
                    : Resource.Layout.work_order_errors_item2;

                return bindingContext.BindingInflate(layout, parent, false);
            }

            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }

        /// <summary>
        /// ItemsSource must be an ObservableCollection of WorkOrderErrorItemViewModel; any other
        /// source makes collapse and expand throw InvalidCastException.
        /// </summary>
        private ObservableCollection<WorkOrderErrorItemViewModel> Errors => (ObservableCollection<WorkOrderErrorItemViewModel>) ItemsSource;
    }
}
