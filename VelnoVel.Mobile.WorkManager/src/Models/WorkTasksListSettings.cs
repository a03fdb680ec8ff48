using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
	/// <summary>
	/// Filter, search and scanned barcode of the task list, kept in the view model's state.
	/// </summary>
	public class WorkTasksListSettings : BindableObject, IComparable
	{
		private string _scannedBarcode;
		private bool _searchOpen;
		private string _searchString;
		private TasksFilter _tasksFilter;

		/// <summary>
		/// Equality test only, as in WorkOrderSparesListSettings: 0 when every field matches,
		/// otherwise 1.
		/// </summary>
		public int CompareTo(object obj)
		{
			Check.ArgumentNotNull(obj, nameof(obj));
			Check.Assert(obj.GetType() == typeof(WorkTasksListSettings),
				() => "Can only compare objects of type WorkTasksListSettings");
			var other = (WorkTasksListSettings)obj;
			if (TasksFilter == other.TasksFilter && SearchString == other.SearchString &&
			    SearchOpen == other.SearchOpen && ScannedBarcode == other.ScannedBarcode)
			{
				return 0;
			}

			return 1;
		}

		public string ScannedBarcode
		{
			get { return _scannedBarcode; }
			set { SetProperty(ref _scannedBarcode, value); }
		}

		public bool SearchOpen
		{
			get { return _searchOpen; }
			set { SetProperty(ref _searchOpen, value); }
		}

		public string SearchString
		{
			get { return _searchString; }
			set { SetProperty(ref _searchString, value); }
		}

		public TasksFilter TasksFilter
		{
			get { return _tasksFilter; }
			set { SetProperty(ref _tasksFilter, value); }
		}
	}
}
