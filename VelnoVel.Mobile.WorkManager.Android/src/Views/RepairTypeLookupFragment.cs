using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a fragment that allows viewing a lookup in a list fashion.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.RepairTypeLookupFragment")]
	public class RepairTypeLookupFragment : ListLookupFragment<RepairTypeItemViewModel, RepairTypeLookupContext>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RepairTypeLookupFragment"/> class.
		/// </summary>
		public RepairTypeLookupFragment() : base()
		{
		}
	}
}
