/*
 * Holds the two search values for a spares list, an open flag and the search text, as a bindable
 * object whose setters both go through the base class's SetProperty.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class WorkOrderSparesListSettings : BindableObject, IComparable
	{
		public WorkOrderSparesListSettings()
		{
		}

		private bool _searchOpen;
		private string _searchString;

		/// <summary>
		/// Returns 0 when both the search text and the open flag match, and 1 otherwise, never a
		/// negative value, so it tells whether two settings differ rather than ordering them. The
		/// type check demands the exact class, so a derived type does not pass.
		/// </summary>
		public int CompareTo(object obj)
		{
			Check.ArgumentNotNull(obj, nameof(obj));
			Check.Assert(obj.GetType() == typeof(WorkOrderSparesListSettings),
				() => "Can only compare objects of type WorkOrderSparesListSettings");
			WorkOrderSparesListSettings other = (WorkOrderSparesListSettings)obj;
			if ((SearchString == other.SearchString && SearchOpen == other.SearchOpen))
			{
				return 0;
			}
			else
			{
				return 1;
			}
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
	}
}
