/*
 * Stores the filter, sort and search choices for the work orders list as a SQLite-net table row
 * keyed by UserProfileConnectionId, so each connection has at most one row. Both constructors run
 * ApplyDefaults first. Members marked Ignore are never stored, so after a row is read they keep
 * their defaults: the work-paused filter true, search closed, search text null, and the errors
 * filter and refresh false. CompareTo lets callers tell whether the compared filter and search
 * state changed.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	[Table("WorkOrdersListSettings")]
	public class WorkOrdersListSettings : BindableObject, IComparable
	{
		/// <summary>
		/// Defaults are applied before the id is assigned; ApplyDefaults does not touch the id.
		/// </summary>
		public WorkOrdersListSettings(int userProfileConnectionId)
		{
			ApplyDefaults();
			UserProfileConnectionId = userProfileConnectionId;
		}

		/// <summary>
		/// Used when no id is known, including by SQLite-net when it builds an instance for a row
		/// and then assigns the stored columns over these defaults; the id then reads 0 until set.
		/// </summary>
		public WorkOrdersListSettings()
		{
			ApplyDefaults();
		}

		private bool _filterByErrors;

		private bool _filterByMobileStatusAwaitingSignOff;
		private bool _filterByMobileStatusNotStarted;
		private bool _filterByMobileStatusSignedOff;
		private bool _filterByMobileStatusWorkPaused;

		private bool _filterByMobileStatusWorkStarted;
		private bool _refresh;
		private bool _searchOpen;
		private string _searchString;

		private int _userProfileConnectionId;

		private bool _sortDirectionAscending;

		/// <summary>
		/// Returns 0 only when the four stored status filters, the search text and the search open
		/// flag all match, and 1 otherwise. FilterByErrors, the work-paused filter, Refresh, sort
		/// direction and the id are not compared, so two settings that differ only in sort
		/// direction compare as 0.
		/// </summary>
		public int CompareTo(object obj)
		{
			Check.ArgumentNotNull(obj, nameof(obj));
			Check.Assert(obj.GetType() == typeof(WorkOrdersListSettings),
				() => "Can only compare objects of type WorkOrdersListSettings");
			var other = (WorkOrdersListSettings)obj;
			if ((FilterByMobileStatusNotStarted == other.FilterByMobileStatusNotStarted &&
			     FilterByMobileStatusWorkStarted == other.FilterByMobileStatusWorkStarted &&
			     FilterByMobileStatusAwaitingSignOff == other.FilterByMobileStatusAwaitingSignOff &&
			     FilterByMobileStatusSignedOff == other.FilterByMobileStatusSignedOff &&
			     SearchString == other.SearchString &&
			     SearchOpen == other.SearchOpen))
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}

		[Ignore]
		public bool FilterByErrors
		{
			get { return _filterByErrors; }
			set { SetProperty(ref _filterByErrors, value); }
		}

		public bool FilterByMobileStatusAwaitingSignOff
		{
			get { return _filterByMobileStatusAwaitingSignOff; }
			set { SetProperty(ref _filterByMobileStatusAwaitingSignOff, value); }
		}

		public bool FilterByMobileStatusNotStarted
		{
			get { return _filterByMobileStatusNotStarted; }
			set { SetProperty(ref _filterByMobileStatusNotStarted, value); }
		}

		public bool FilterByMobileStatusSignedOff
		{
			get { return _filterByMobileStatusSignedOff; }
			set { SetProperty(ref _filterByMobileStatusSignedOff, value); }
		}

		[Ignore]
		public bool FilterByMobileStatusWorkPaused
		{
			get { return _filterByMobileStatusWorkPaused; }
			set { SetProperty(ref _filterByMobileStatusWorkPaused, value); }
		}

		public bool FilterByMobileStatusWorkStarted
		{
			get { return _filterByMobileStatusWorkStarted; }
			set { SetProperty(ref _filterByMobileStatusWorkStarted, value); }
		}

		[Ignore]
		public bool Refresh
		{
			get { return _refresh; }
			set { SetProperty(ref _refresh, value); }
		}

		[Ignore]
		public bool SearchOpen
		{
			get { return _searchOpen; }
			set { SetProperty(ref _searchOpen, value); }
		}

		[Ignore]
		public string SearchString
		{
			get { return _searchString; }
			set { SetProperty(ref _searchString, value); }
		}

		public bool SortDirectionAscending
		{
			get { return _sortDirectionAscending; }
			set { SetProperty(ref _sortDirectionAscending, value); }
		}

		/// <summary>
		/// As the primary key, saving a second settings object with the same connection id targets
		/// the same row.
		/// </summary>
		[PrimaryKey]
		public int UserProfileConnectionId
		{
			get { return _userProfileConnectionId; }
			set { SetProperty(ref _userProfileConnectionId, value); }
		}

		/// <summary>
		/// Turns on ascending sort and all five status filters, so a new list shows every status
		/// until the user narrows it.
		/// </summary>
		private void ApplyDefaults()
		{
			SortDirectionAscending = true;

			FilterByMobileStatusWorkStarted = true;
			FilterByMobileStatusNotStarted = true;
			FilterByMobileStatusAwaitingSignOff = true;
			FilterByMobileStatusSignedOff = true;
			FilterByMobileStatusWorkPaused = true;
		}
	}
}
