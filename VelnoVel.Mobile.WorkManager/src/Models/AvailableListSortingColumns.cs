/*
 * Returns the sorting choices for a list type, each labelled from AppResources.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class AvailableListSortingColumns
	{
		public static List<AvailableListSortingColumn> GetAvailableWorkOrderListSortingColumns(ListType listType)
		{
			// A list type other than WorkOrders or Tasks matches neither check and gets this empty
			// list, never null.
			var availableListSortingColumns = new List<AvailableListSortingColumn>();
			// WorkOrders gives Importance and CompleteBy; Tasks gives Default and
			// AssetTaskSequenceNumber.
			if (listType == ListType.WorkOrders)
			{
				availableListSortingColumns = new List<AvailableListSortingColumn>
				{
					new AvailableListSortingColumn {ColumnName = "Importance", DisplayName = AppResources.LabelImportanceCode},
					new AvailableListSortingColumn {ColumnName = "CompleteBy", DisplayName = AppResources.LabelCompleteBy},
				};
			}

			if (listType == ListType.Tasks)
			{
				availableListSortingColumns = new List<AvailableListSortingColumn>
				{
					new AvailableListSortingColumn {ColumnName = "Default", DisplayName = AppResources.LabelDefault},
					new AvailableListSortingColumn {ColumnName = "AssetTaskSequenceNumber", DisplayName = AppResources.LabelAssetTaskSequenceNumber},
				};
			}

			return availableListSortingColumns;
		}
	}
}
