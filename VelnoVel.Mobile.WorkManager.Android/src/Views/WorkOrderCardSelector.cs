/*
 * Chooses the row layout for work order items from the WorkOrderListCardOption value in the
 * current profile, so every item gets the same layout. The view type returned is itself a layout
 * resource id, so GetItemLayoutId hands it back unchanged.
 */
using Android.Views;
using Android.Widget;

using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Profiles;
using VelnoVel.Mobile.WorkManager.Models;

using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Views
{
	public class WorkOrderCardSelector : MxpTemplateSelector<WorkOrderItemViewModel>
	{
		/// <summary>
		/// Option value to layout: 0 to 5 each name a card layout, so 2 gives the c card.
		/// </summary>
		private readonly IDictionary<int, int> _styleSelector;
		public override int GetItemLayoutId(int fromViewType)
		{
			return fromViewType;
		}
		protected override int SelectItemViewType(WorkOrderItemViewModel forItemObject)
		{
			IUserInterfaceProfile profile = Mxp.App.State().WorkManagerProfile;
			// First throws if the profile has no such option, and the indexer throws for a value
			// outside 0 to 5.
			return _styleSelector[profile.Options
				.First(x => x.Id == "WorkOrderListCardOption").Value];
		}
		public WorkOrderCardSelector()
		{
			_styleSelector = new Dictionary<int, int>
			{
				{ 0, Resource.Layout.work_order_list_card_carousel_item },
				{ 1, Resource.Layout.work_order_list_card_b_item },
				{ 2, Resource.Layout.work_order_list_card_c_item },
				{ 3, Resource.Layout.work_order_list_card_d_item },
				{ 4, Resource.Layout.work_order_list_card_e_item },
				{ 5, Resource.Layout.work_order_list_card_f_item }
			};
		}
	}
}
