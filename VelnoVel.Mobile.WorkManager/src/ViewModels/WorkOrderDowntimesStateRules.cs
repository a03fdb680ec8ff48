/*
 * Holds a single bindable CanAddWorkOrderDowntime flag; setting it to a different value raises a
 * change notification for bound views.
 */
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	public class WorkOrderDowntimesStateRules : BindableObject
	{
		private bool _canAddWorkOrderDowntime;

		public bool CanAddWorkOrderDowntime
		{
			get => _canAddWorkOrderDowntime;
			set => SetProperty(ref _canAddWorkOrderDowntime, value);
		}
	}
}
