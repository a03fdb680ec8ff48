/*
 * Supplies a recycler adapter for labour items grouped under headers. GetItemViewType tags each
 * row 2 for a group header or 1 for a labour entry, and InflateViewForHolder turns that tag into
 * the matching bound layout. Both defer to the base class while the empty view is shown.
 */
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class WorkTaskLabourAdapter : MxpRecyclerAdapter
    {
        public const int GroupType = 2;
        public const int LabourType = 1;

        public WorkTaskLabourAdapter()
        { }

        public WorkTaskLabourAdapter(IMvxAndroidBindingContext context) : base(context)
        {
        }

        public override int GetItemViewType(int position)
        {
            if (!IsShowingEmptyView)
            {
                // Every item must be a WorkTaskLabourItemViewModel; any other type makes this cast
                // throw.
                WorkTaskLabourItemViewModel item = (WorkTaskLabourItemViewModel)ItemsSource.ElementAt(position);
                return item.IsGroup ? GroupType : LabourType;
            }
            return base.GetItemViewType(position);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                int layoutId;
                switch (viewType)
                {
                    case LabourType:
                        layoutId = Resource.Layout.list_item_workorder_labour_group_labour;
                        break;
                    case GroupType:
                        layoutId = Resource.Layout.list_item_workorder_labour_group_group_header;
                        break;
                    // Any other view type, e.g. 5, falls back to the labour row layout.
                    default:
                        layoutId = Resource.Layout.list_item_workorder_labour_group_labour;
                        break;
                }
                // The view is not attached to parent here; the recycler view attaches it later.
                return bindingContext.BindingInflate(layoutId, parent, false);
            }
            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }
    }
}
