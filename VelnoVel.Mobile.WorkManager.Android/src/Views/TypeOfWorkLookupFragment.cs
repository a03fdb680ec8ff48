using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a fragment that allows viewing a lookup in a list fashion.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.TypeOfWorkLookupFragment")]
	public class TypeOfWorkLookupFragment : ListLookupFragment<TypeOfWorkItemViewModel, TypeOfWorkLookupContext>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TypeOfWorkLookupFragment"/> class.
		/// </summary>
		public TypeOfWorkLookupFragment() : base()
		{
		}
	}
}
