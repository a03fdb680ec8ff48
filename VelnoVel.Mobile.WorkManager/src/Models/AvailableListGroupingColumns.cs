/*
 * Builds a fresh list of work order grouping choices on each call: "None" and "Asset", labelled
 * from AppResources.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class AvailableListGroupingColumns
	{
		public static List<AvailableListGroupingColumn> GetAvailableWorkOrderListGroupingColumns()
		{
			return new List<AvailableListGroupingColumn>
			{
				new AvailableListGroupingColumn {ColumnName = "None", DisplayName = AppResources.LabelNone},
				new AvailableListGroupingColumn {ColumnName = "Asset", DisplayName = AppResources.LabelAsset},
			};
		}
	}
}
