/*
 * Supplies a recycler adapter that inflates one bound photo layout for every row, whatever the
 * view type, and leaves inflation to the base class while the empty view is shown.
 */
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class WorkOrderPhotosAdapter : MxpRecyclerAdapter
    {

        public WorkOrderPhotosAdapter()
        { }

        public WorkOrderPhotosAdapter(IMvxAndroidBindingContext context) : base(context)
        {
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                int layoutId = Resource.Layout.list_item_workorder_photo;
                // The view is not attached to parent here; the recycler view attaches it.
                return bindingContext.BindingInflate(layoutId, parent, false);
            }
            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }
    }
}
