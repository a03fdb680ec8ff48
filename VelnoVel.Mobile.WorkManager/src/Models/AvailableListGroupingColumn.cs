/*
 * Pairs a grouping column's name with the text shown for it.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
	public class AvailableListGroupingColumn
	{
		public string ColumnName { get; set; }
		public string DisplayName { get; set; }
	}
}
