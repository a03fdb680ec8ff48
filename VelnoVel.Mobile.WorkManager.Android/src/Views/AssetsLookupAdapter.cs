/*
 * Supplies a recycler adapter for asset lookup rows in which every row, free-text or asset, is
 * inflated from the same bound layout. GetItemViewType still tags rows 1 or 2 by the item's
 * IsFreeText flag. Both methods hand over to the base class while the empty view is shown.
 */
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public class AssetsLookupAdapter : MxpRecyclerAdapter
    {
        public const int AssetViewType = 2;
        public const int FreeTextViewType = 1;

        public AssetsLookupAdapter()
        { }

        public AssetsLookupAdapter(IMvxAndroidBindingContext context) : base(context)
        {
        }

        public override int GetItemViewType(int position)
        {
            if (!IsShowingEmptyView)
            {
                // Every item in ItemsSource must be an AssetItemViewModel; any other type makes
                // this cast throw.
                AssetItemViewModel item = (AssetItemViewModel)ItemsSource.ElementAt(position);
                int viewType = AssetViewType;
                if (item.IsFreeText)
                {
                    viewType = FreeTextViewType;
                }
                return viewType;
            }
            return base.GetItemViewType(position);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            if (!IsShowingEmptyView)
            {
                // Free-text rows (view type 1) and asset rows (view type 2) alike get this one
                // layout.
                int layoutId = Resource.Layout.list_item_asset_lookup;
                return bindingContext.BindingInflate(layoutId, parent, false);
            }
            return base.InflateViewForHolder(parent, viewType, bindingContext);
        }
    }
}
