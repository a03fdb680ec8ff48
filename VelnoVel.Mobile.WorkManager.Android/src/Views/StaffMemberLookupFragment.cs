/*
 * Lookup list of staff members; behaviour comes entirely from the generic base with these item and
 * context types.
 */
using Android.Runtime;

using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.StaffMemberLookupFragment")]
	public class StaffMemberLookupFragment : ListLookupFragment<StaffMemberLookupItemViewModel, StaffMemberLookupContext>
	{
		public StaffMemberLookupFragment()
		{
		}
	}
}
