/*
 * Lookup list of time loss reasons; behaviour comes entirely from the generic base with these item
 * and context types.
 */
using Android.Runtime;

using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.TimeLossReasonLookupFragment")]
	public class TimeLossReasonLookupFragment : ListLookupFragment<TimeLossReasonItemViewModel, TimeLossReasonLookupContext>
	{
		public TimeLossReasonLookupFragment()
		{
		}
	}
}
