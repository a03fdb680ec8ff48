using System;
using Android.OS;
using Android.Views;
using MvvmCross;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a fragment that allows viewing, editing and deleting downtimes;
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderDowntimeDetailsFragment")]
	public class WorkOrderDowntimeDetailsFragment : MxpFragment
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WorkOrderDowntimeDetailsFragment"/> class.
		/// </summary>
		public WorkOrderDowntimeDetailsFragment()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkOrderDowntimeDetailsFragment"/>
		/// instance with the specified handle to the underlying Android instance.
		/// </summary>
		/// <param name="javaReference"></param>
		/// <param name="transfer"></param>
		public WorkOrderDowntimeDetailsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Gets the work order downtime detail view model.
		/// </summary>
		private WorkOrderDowntimeDetailViewModel WorkOrderDowntimeDetailViewModel => ViewModel as WorkOrderDowntimeDetailViewModel;

		/// <summary>
		/// Called when the fragment activity is created.
		/// </summary>
		/// <param name="savedInstanceState">Fragment activity savedInstanceState.</param>
		public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// Applies the title again now that the hosting activity has been created.
			this.SetHomeAsUpIndicator(ResolveDowntimeTitle());
		}

		/// <summary>
		/// Returns whether the platform's back button has been overriden or not.
		/// </summary>
		/// <returns>True if the platform's back button has been overriden, false otherwise.</returns>
		public override bool OnBackPressed()
		{
			// While editing, back discards the changes instead of leaving the screen, and
			// returning true consumes the press. In any other mode the press is left to the
			// default handling.
			if(WorkOrderDowntimeDetailViewModel.ContextMenu == DowntimeDetailsContextMenu.ShowDowntimeDetailsEditActions)
			{
				WorkOrderDowntimeDetailViewModel.DiscardChangesCommand.Execute(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Called to do initial creation of a fragment.
		/// This is called after OnAttach(Activity) and before OnCreateView(LayoutInflater, ViewGroup, Bundle).
		/// </summary>
		/// <param name="savedInstanceState">Fragment saved instance state.</param>
		public override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Set the (home) icon to denote a back button.
			this.SetHomeAsUpIndicator(AppResources.LabelDowntime);
			// Required for OnCreateOptionsMenu to be called at all.
			HasOptionsMenu = true;
		}

		/// <summary>
		/// Initializes the contents of the Fragment host's standard options menu.
		/// </summary>
		/// <param name="menu">The options menu in which you place your items.</param>
		/// <param name="inflater">Menu inflater.</param>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Let the base class do its thing.
			// NOTE that the call must happen first.
			base.OnCreateOptionsMenu(menu, inflater);

			// The view model may not be attached yet when the menu is first built. In that case,
			// and outside edit mode, no save item is added.
			if (WorkOrderDowntimeDetailViewModel != null &&
				WorkOrderDowntimeDetailViewModel.ContextMenu == DowntimeDetailsContextMenu.ShowDowntimeDetailsEditActions)
			{
				inflater.Inflate(Resource.Menu.work_downtime_details_menu, menu);
				menu.TranslateItem(Resource.Id.work_downtime_details_save, AppResources.ButtonSave);
			}
		}

		/// <summary>
		/// Called to have the fragment instantiate its user interface view.
		/// </summary>
		/// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment,</param>
		/// <param name="container">This is the parent view that the fragment's UI should be attached to.</param>
		/// <param name="savedInstanceState">Fragment saved instance state.</param>
		/// <returns>Return the View for the fragment's UI, or null.</returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var detailsLayout = BindingInflate(Resource.Layout.fragment_work_order_downtime_details, inflater, container, false);

			var downFromLayout = detailsLayout.FindViewById<MxpLookupLayout>(Resource.Id.workDowntimeDetailsFromField);
			// Both date fields open a picker on click, but the handlers do nothing unless the view
			// model allows editing.
			downFromLayout.Click += OnDownFromClick;
			var downToLayout = detailsLayout.FindViewById<MxpLookupLayout>(Resource.Id.workDowntimeDetailsToField);
			downToLayout.Click += OnDownToClick;

			return detailsLayout;
		}

		/// <summary>
		/// This hook is called whenever an item in the options menu is selected.
		/// </summary>
		/// <param name="item">Used menu item.</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Delete and save are executed directly on the view model, which is assumed to be set
			// by the time a menu item is selected.
			switch (item.ItemId)
			{
				case Resource.Id.work_downtime_details_delete:
					WorkOrderDowntimeDetailViewModel.DeleteDowntimeCommand.Execute();
					return true;
				case Resource.Id.work_downtime_details_save:
					WorkOrderDowntimeDetailViewModel.SaveDowntimeCommand.Execute();
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Called when the Fragment is visible to the user.
		/// This is generally tied to the Activity's OnStart method, except that it can be called 
		/// as part of onCreateView(LayoutInflater, ViewGroup, Bundle) even before the containing Activity is displayed.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			// We need to hit the edit button to display downtime details if the result context menu is not cancel
			if (WorkOrderDowntimeDetailViewModel != null)
			{
				// Passing resumed as true means edit mode is entered or left only once here, not
				// twice as when a hint arrives.
				OnContextMenuChange(WorkOrderDowntimeDetailViewModel.ContextMenu, true);
			}
		}

		/// <summary>
		/// The presentation has changed.
		/// </summary>
		/// <param name="hint">Hint.</param>
		protected override void OnChangePresentation(IMxpPresentationHint hint)
		{
			// Only downtime context menu hints switch the mode, but every hint is still passed on
			// to the base class.
			if (hint is DowntimeDetailsContextMenuHint context)
			{
				OnContextMenuChange(context.ContextMenu);
			}

			base.OnChangePresentation(hint);
		}

		private void OnContextMenuChange(DowntimeDetailsContextMenu contextMenu, bool resumed = false)
		{
			// Context menu values other than Edit and Cancel leave the current mode unchanged.
			switch (contextMenu)
			{
				// We need to enable edit mode.
				case DowntimeDetailsContextMenu.ShowDowntimeDetailsEditActions:
					this.EnterEditMode(null);
					// If the fragment is not being resumed we need to call EnterEditMode() once again
					// to kind of triggering a double render.
					if (!resumed)
					{
						this.EnterEditMode(null);
					}
					// Entering edit mode can change the action bar, so the title is reset to the
					// downtime label afterwards.
					SupportActionBar.Title = ResolveDowntimeTitle();
					break;

				// We need to exit edit mode.
				case DowntimeDetailsContextMenu.HideContextMenu:
					this.ExitEditMode(ResolveDowntimeTitle());
					if (!resumed)
					{
						this.ExitEditMode(ResolveDowntimeTitle());
					}
					break;
			}
		}

		private string ResolveDowntimeTitle()
		{
			return AppResources.LabelDowntime;
		}

		private async void OnDownFromClick(object sender, EventArgs args)
		{
			// Returns without showing a picker when the downtime is read-only.
			if (!WorkOrderDowntimeDetailViewModel.CanEditDowntime)
			{
				return;
			}

			// Show the date/time picker dialog.
			var result = await Activity.ShowDateTimePickerDialogAsync(WorkOrderDowntimeDetailViewModel.WorkOrderDowntime.DownFrom, true);

			// A cancelled picker leaves DownFrom unchanged. Nothing here checks the value against
			// DownTo.
			if (!result.IsCancelled)
			{
				WorkOrderDowntimeDetailViewModel.WorkOrderDowntime.DownFrom = result.DateTimePicked;
			}
		}

		private async void OnDownToClick(object sender, EventArgs args)
		{
			if (!WorkOrderDowntimeDetailViewModel.CanEditDowntime)
			{
				return;
			}

			// Show the date/time picker dialog.
			var result = await Activity.ShowDateTimePickerDialogAsync(WorkOrderDowntimeDetailViewModel.WorkOrderDowntime.DownTo, true);

			// A cancelled picker leaves DownTo unchanged. Nothing here checks the value against
			// DownFrom.
			if (!result.IsCancelled)
			{
				WorkOrderDowntimeDetailViewModel.WorkOrderDowntime.DownTo = result.DateTimePicked;
			}
		}
	}
}
