/*
 * Chooses a row layout for each lookup item from the item's template key. GetItemViewType turns
 * each item's LookupItemTemplateKey into the integer view type, and RecyclerView hands that same
 * integer back to InflateViewForHolder, which casts it to the key again to pick a layout resource.
 * The two methods must stay in step: a key's enum value is the view type. While the empty view is
 * showing, both methods leave the work to the base adapter.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MvvmCross;
using MvvmCross.Binding.Extensions;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a list lookup adapter.
	/// </summary>
	public class ListLookupAdapter : MxpRecyclerAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ListLookupAdapter"/> class.
		/// </summary>
		public ListLookupAdapter()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListLookupAdapter"/> class.
		/// </summary>
		/// <param name="context">Binding context.</param>
		public ListLookupAdapter(IMvxAndroidBindingContext context)
			: base(context)
		{
		}

		/// <summary>
		/// Gets the item view type.
		/// </summary>
		/// <returns>The item view type.</returns>
		/// <param name="position">Position.</param>
		public override int GetItemViewType(int position)
		{
			// While the empty view is showing, the base class supplies the view type, so
			// ItemsSource is not read.
			if (!IsShowingEmptyView)
			{
				// Every item must be a ListLookupItemViewModel, or this cast throws. For example,
				// an item keyed FailureGroup reports that enum value as its view type.
				return (int)((ListLookupItemViewModel)ItemsSource.ElementAt(position)).LookupItemTemplateKey;
			}
			return base.GetItemViewType(position);
		}

		/// <summary>
		/// View method called from the base class.
		/// </summary>
		/// <param name="parent">View parent.</param>
		/// <param name="viewType">View type.</param>
		/// <param name="bindingContext">Context.</param>
		protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
		{
			if (!IsShowingEmptyView)
			{
				int res;
				// viewType is the integer produced by GetItemViewType, so casting it back recovers
				// the item's template key.
				switch ((ListLookupItemTemplateKey)viewType)
				{
					case ListLookupItemTemplateKey.OperationCompletedItem:
						res = Resource.Layout.lookup_item_work_operation_completed;
						break;
					case ListLookupItemTemplateKey.OutcomeItem:
						res = Resource.Layout.lookup_item_work_outcome;
						break;
					case ListLookupItemTemplateKey.RootCause:
						res = Resource.Layout.lookup_item_work_root_cause;
						break;
					case ListLookupItemTemplateKey.StatusReasonItem:
						res = Resource.Layout.lookup_item_work_status_reason;
						break;
					case ListLookupItemTemplateKey.TypeOfWork:
						res = Resource.Layout.lookup_item_work_type_of_work;
						break;
					case ListLookupItemTemplateKey.TimeLossReason:
						res = Resource.Layout.lookup_item_work_downtime_reason;
						break;
					case ListLookupItemTemplateKey.DowntimeCodeItem:
						res = Resource.Layout.lookup_item_work_downtime_code;
						break;
					case ListLookupItemTemplateKey.Failure:
						res = Resource.Layout.lookup_item_work_failure;
						break;
					case ListLookupItemTemplateKey.FailureType:
						res = Resource.Layout.lookup_item_work_failure_type;
						break;
					case ListLookupItemTemplateKey.RepairType:
						res = Resource.Layout.lookup_item_work_repair_type;
						break;
					case ListLookupItemTemplateKey.PriorityItem:
						res = Resource.Layout.lookup_item_work_priority;
						break;
					case ListLookupItemTemplateKey.SectionItem:
						res = Resource.Layout.lookup_item_work_section;
						break;
					case ListLookupItemTemplateKey.TradeItem:
						res = Resource.Layout.lookup_item_work_trade;
						break;
					// Every info and group key shares a single layout. A FailureGroup row and a
					// RepairTypeGroup row therefore inflate the same view, and they differ only in
					// their bound data.
					case ListLookupItemTemplateKey.OperationCompletedInfo:
					case ListLookupItemTemplateKey.OutcomeInfo:
					case ListLookupItemTemplateKey.RootCauseGroup:
					case ListLookupItemTemplateKey.StatusReasonInfo:
					case ListLookupItemTemplateKey.TypeOfWorkGroup:
					case ListLookupItemTemplateKey.TimeLossReasonGroup:
					case ListLookupItemTemplateKey.DowntimeCodeInfo:
					case ListLookupItemTemplateKey.FailureGroup:
					case ListLookupItemTemplateKey.FailureTypeGroup:
					case ListLookupItemTemplateKey.RepairTypeGroup:
						res = Resource.Layout.lookup_item_work_info;
						break;
					// A key not listed above falls back to the default lookup row instead of
					// failing.
					default:
						res = Resource.Layout.lookup_default_item_work;
						break;
				}

				// attachToRoot is false because RecyclerView adds holder views to the parent
				// itself. With true, the parent would be returned in place of the row.
				return bindingContext.BindingInflate(res, parent, attachToRoot: false);
			}
			// The empty-view case is inflated by the base adapter.
			return base.InflateViewForHolder(parent, viewType, bindingContext);
		}
	}
}
