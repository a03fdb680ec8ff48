/*
 * Recycler adapter for spare items with two row kinds: group rows and plain spare rows.
 * GetItemViewType maps each SpareItemViewModel to a type constant, and InflateViewForHolder turns
 * that constant into a layout. While the empty view is showing, both methods defer to the base
 * adapter.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Extensions;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class SparesAdapter : MxpRecyclerAdapter
    {
        /// <summary>
        /// View-type ids returned by GetItemViewType and read back in InflateViewForHolder; they
        /// must stay distinct.
        /// </summary>
        public const int GroupViewType = 1;
        public const int SpareType = 2;

        public SparesAdapter()
        {
        }

        public SparesAdapter(MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext context) : base(context)
        {
        }

        public override int GetItemViewType(int position)
        {
            if (!IsShowingEmptyView)
            {
                // Every item must be a SpareItemViewModel; any other type makes the cast throw.
                var item = (SpareItemViewModel)ItemsSource.ElementAt(position);

                var viewType = SpareType;
                if (item.IsGroup)
                {
                    viewType = GroupViewType;
                }

                return viewType;
            }

            return base.GetItemViewType(position);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                // Plain spares use cell_work_order_detail_spare, and GroupViewType rows use
                // cell_work_order_detail_spare_detail.
                var resource = Resource.Layout.cell_work_order_detail_spare;
                if (viewType == GroupViewType)
                {
                    resource = Resource.Layout.cell_work_order_detail_spare_detail;
                }

                return bindingContext.BindingInflate(resource, parent, false);
            }

            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }
    }
}
