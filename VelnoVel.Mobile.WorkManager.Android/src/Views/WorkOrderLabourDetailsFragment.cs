/*
 * Edits one labour entry. Tapping the time fields or the performed-on field opens picker dialogs
 * whose results are written straight into the view model's Model. The view model's ContextMenu,
 * read on resume or received through a hint, switches the fragment into or out of edit mode. Only
 * in edit mode does the menu show a save item, and a back press discards the changes instead of
 * leaving.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System.Threading.Tasks;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [global::Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderLabourDetailsFragment")]
    public class WorkOrderLabourDetailsFragment : MxpFragment
    {
   
        public WorkOrderLabourDetailsFragment()
        {
        }

        public WorkOrderLabourDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null when the bound view model is not a LabourDetailViewModel; several callers below
        /// check for this.
        /// </summary>
        private ILabourDetailViewModel LabourViewModel => ViewModel as LabourDetailViewModel;

        public override bool OnBackPressed()
        {
            // While editing, a back press runs the discard command and returns true so the press
            // is consumed; otherwise false lets it proceed.
            if (LabourViewModel.ContextMenu == LabourDetailsContextMenu.ShowLabourDetailsEditActions)
            {
                LabourViewModel.DiscardChangesCommand.Execute(false);
                return true;
            }
            return false;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // The save item exists only in edit mode; in any other state this menu stays empty.
            if (LabourViewModel != null && LabourViewModel.ContextMenu == LabourDetailsContextMenu.ShowLabourDetailsEditActions)
            {
                inflater.Inflate(Resource.Menu.WorkOrderLabourDetails, menu);

                menu.TranslateItem(Resource.Id.saveMenuItem, AppResources.ButtonSave);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = this.BindingInflate(Resource.Layout.WorkOrderLabourDetailsFragment, inflater, container, false);

            // Sets the toolbar title each time the view is created; ExitEditMode also receives
            // this label.
            SupportActionBar.Title = AppResources.LabelLabour;

            // The normal time row is a lookup layout, while the overtime and performed-on rows are
            // plain layouts; each opens its own picker on click.
            MxpLookupLayout normalTimeLookupLayout = root.FindViewById<MxpLookupLayout>(Resource.Id.NormalTimeLookupLayout);
            normalTimeLookupLayout.Click += NormalTime_Click;

            LinearLayout overtime1LookupLayout = root.FindViewById<LinearLayout>(Resource.Id.Overtime1LookupLayout);
            overtime1LookupLayout.Click += Overtime1_Click;

            LinearLayout overtime2LookupLayout = root.FindViewById<LinearLayout>(Resource.Id.Overtime2LookupLayout);
            overtime2LookupLayout.Click += Overtime2_Click;

            LinearLayout overtime3LookupLayout = root.FindViewById<LinearLayout>(Resource.Id.Overtime3LookupLayout);
            overtime3LookupLayout.Click += Overtime3_Click;

            LinearLayout performedOnLayout = root.FindViewById<LinearLayout>(Resource.Id.PerformedOnLookupLayout);
            performedOnLayout.Click += PerformedOn_Click;

            return root;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.saveMenuItem)
            {
                LabourViewModel.SaveLabourCommand.Execute(null);

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LabourViewModel != null)
            {
                OnContextMenuChange(LabourViewModel.ContextMenu);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is LabourDetailsContextMenuHint contextMenuHint)
            {
                OnContextMenuChange(contextMenuHint.ContextMenu);
            }

            base.OnChangePresentation(hint);
        }

        /// <summary>
        /// Only the two named states change the mode; any other value leaves the fragment as it is.
        /// </summary>
        private void OnContextMenuChange(LabourDetailsContextMenu contextMenu)
        {
            if (contextMenu == LabourDetailsContextMenu.ShowLabourDetailsEditActions)
            {
                this.EnterEditMode();
            }
            else if (contextMenu == LabourDetailsContextMenu.HideContextMenu)
            {
                this.ExitEditMode(AppResources.LabelLabour);
            }
        }

        /// <summary>
        /// Does nothing when editing is not allowed; a cancelled picker leaves PerformedOn
        /// unchanged.
        /// </summary>
        private async Task ShowDateTimeDialog()
        {
            if (!LabourViewModel.CanEditLabour)
            {
                return;
            }

            MxpDateTimePickerResult result = await Activity.ShowDateTimePickerDialogAsync(LabourViewModel.Model.PerformedOn);
            if (!result.IsCancelled)
            {
                LabourViewModel.Model.PerformedOn = result.DateTimePicked;
            }
        }

        /// <summary>
        /// Does nothing when editing is not allowed. A non-cancelled result with no duration keeps
        /// the old value through ??. For example, if NormalTime is 2h and the picker returns null,
        /// it stays 2h.
        /// </summary>
        private async void NormalTime_Click(object sender, EventArgs eventArgs)
        {
            if (!LabourViewModel.CanEditLabour)
            {
                return;
            }

            MxpDurationPickerDialogResult result = await Activity.ShowDurationPickerDialogAsync(LabourViewModel.Model.NormalTime);
            if (!result.IsCancelled)
            {
                LabourViewModel.Model.NormalTime = result.DurationPicked ?? LabourViewModel.Model.NormalTime;
            }
        }

        /// <summary>
        /// Same flow as NormalTime_Click, applied to Overtime1.
        /// </summary>
        private async void Overtime1_Click(object sender, EventArgs eventArgs)
        {
            if (!LabourViewModel.CanEditLabour)
            {
                return;
            }

            MxpDurationPickerDialogResult result = await Activity.ShowDurationPickerDialogAsync(LabourViewModel.Model.Overtime1);
            if (!result.IsCancelled)
            {
                LabourViewModel.Model.Overtime1 = result.DurationPicked ?? LabourViewModel.Model.Overtime1;
            }
        }

        /// <summary>
        /// Same flow as NormalTime_Click, applied to Overtime2.
        /// </summary>
        private async void Overtime2_Click(object sender, EventArgs eventArgs)
        {
            if (!LabourViewModel.CanEditLabour)
            {
                return;
            }

            MxpDurationPickerDialogResult result = await Activity.ShowDurationPickerDialogAsync(LabourViewModel.Model.Overtime2);
            if (!result.IsCancelled)
            {
                LabourViewModel.Model.Overtime2 = result.DurationPicked ?? LabourViewModel.Model.Overtime2;
            }
        }

        /// <summary>
        /// Same flow as NormalTime_Click, applied to Overtime3.
        /// </summary>
        private async void Overtime3_Click(object sender, EventArgs eventArgs)
        {
            if (!LabourViewModel.CanEditLabour)
            {
                return;
            }

            MxpDurationPickerDialogResult result = await Activity.ShowDurationPickerDialogAsync(LabourViewModel.Model.Overtime3);
            if (!result.IsCancelled)
            {
                LabourViewModel.Model.Overtime3 = result.DurationPicked ?? LabourViewModel.Model.Overtime3;
            }
        }

        /// <summary>
        /// Click handler that hands off to ShowDateTimeDialog, which does the edit check and the
        /// update.
        /// </summary>
        private async void PerformedOn_Click(object sender, EventArgs eventArgs)
        {
            await ShowDateTimeDialog();
        }

    }
}
