/*
 * Holds a single bindable EditEnabled flag; setting it to a different value raises a change
 * notification for bound views.
 */
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	public class WorkOrderDowntimeStateRules : BindableObject
	{
		public WorkOrderDowntimeStateRules()
		{
		}

		private bool _editEnabled;

		public bool EditEnabled
		{
			get => _editEnabled;
			set => SetProperty(ref _editEnabled, value);
		}
	}
}
