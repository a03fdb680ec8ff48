/*
 * Shows and edits the feedback tab of a work order inside a parent DetailsFragment. The view
 * model's ContextMenu value drives edit mode. ShowWorkOrderEditActions puts this fragment and its
 * parent into edit mode, makes back discard the feedback and adds a Save item. HideContextMenu
 * takes both out of edit mode. That state is applied on every resume and whenever a
 * WorkOrderContextMenuHint arrives. Tapping the started or completed time rows opens a date-time
 * picker, which writes the picked value back to the work order unless feedback can't be edited or
 * the order is completed.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;
using Mx = VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.WorkOrderFeedbackFragment")]
    public class WorkOrderFeedbackFragment : MxpFragment<WorkOrderFeedbackViewModel>
    {
        public WorkOrderFeedbackFragment()
        {
        }

        public WorkOrderFeedbackFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Parts container captured in OnCreateView; it is given focus when edit mode ends.
        /// </summary>
        private LinearLayout _detailLayout;

        public override string ViewModelTag => "WorkOrder_FeedbackTab";

        /// <summary>
        /// Reads the details view model from the parent fragment; the cast throws if the parent is
        /// not a DetailsFragment.
        /// </summary>
        public IDetailsViewModel DetailsViewModel => ((DetailsFragment)ParentFragment).DetailsViewModel;

        /// <summary>
        /// In edit mode, back runs the discard command with false and reports the press as handled.
        /// In any other mode it returns false, so the press is reported as not handled.
        /// </summary>
        public override bool OnBackPressed()
        {
            if (ViewModel.ContextMenu == WorkOrderContextMenu.ShowWorkOrderEditActions)
            {
                ViewModel.DiscardFeedbackCommand.Execute(false);

                return true;
            }

            return false;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this, Android would not call the options-menu overrides below for this
            // fragment.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // The Save item is inflated only in edit mode. If ViewModel is still null, nothing is
            // added.
            if (ViewModel?.ContextMenu == WorkOrderContextMenu.ShowWorkOrderEditActions)
            {
                inflater.Inflate(Resource.Menu.WorkOrderActionEdit, menu);
                menu.TranslateItem(Resource.Id.WorkOrderDetails_SaveFeedback, AppResources.ButtonSave);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.FragmentWorkOrderFeedback, inflater, container, false);

            // The time rows are wired by hand, so a tap goes to the picker handlers below.
            view.FindViewById<MxpLookupLayout>(Resource.Id.WorkOrderDetails_FeedbackTimeStarted_Layout).Click += OnTimeStartedClick;
            view.FindViewById<MxpLookupLayout>(Resource.Id.WorkOrderDetails_FeedbackTimeCompleted_Layout).Click += OnTimeCompletedClick;
            _detailLayout = view.FindViewById<LinearLayout>(Resource.Id.WorkOrderDetails_Parts);

            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Save runs the view model command and consumes the item; every other item goes to the
            // base class.
            if (item.ItemId == Resource.Id.WorkOrderDetails_SaveFeedback)
            {
                ViewModel.SaveFeedbackCommand.Execute();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // The Edit item is hidden whenever this fragment prepares the menu, whether or not
            // edit mode is active.
            menu.SetItemVisible(Resource.Id.WorkOrderDetails_Edit, false);
        }

        /// <summary>
        /// The async void override lets the dispatcher call be awaited inside a lifecycle callback
        /// that cannot return a Task.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            if (ViewModel != null)
            {
                // Re-applies edit mode from the view model's current ContextMenu each time the tab
                // comes back.
                OnWorkOrderContextMenuChange(ViewModel.ContextMenu, resumed: true);

                // The re-fetch is queued through the dispatcher after the edit state has been
                // applied.
                await Mx.Dispatcher.InvokeAsync(() =>
                {
                    ViewModel.ReFetchWorkOrder();
                });
            }
        }

        /// <summary>
        /// A WorkOrderContextMenuHint switches the mode first; every hint, including that one, is
        /// then passed to the base class.
        /// </summary>
        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            WorkOrderContextMenuHint menuHint = hint as WorkOrderContextMenuHint;
            if (menuHint != null)
            {
                OnWorkOrderContextMenuChange(menuHint.ContextMenu);
            }

            base.OnChangePresentation(hint);
        }

        /// <summary>
        /// Once the view model is set, the parent's details view model is copied onto it, but only
        /// if the parent has one.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (DetailsViewModel != null)
            {
                ViewModel.DetailsViewModel = DetailsViewModel;
            }
        }

        private void OnWorkOrderContextMenuChange(WorkOrderContextMenu contextMenu, bool resumed = false)
        {
            // This fragment and its parent switch modes together so their menus and fields stay in
            // step.
            if (contextMenu == WorkOrderContextMenu.ShowWorkOrderEditActions)
            {
                this.EnterEditMode();
                ((DetailsFragment)ParentFragment).EnterEditMode();
                return;
            }

            // Any ContextMenu value other than these two leaves the current mode as it is.
            if (contextMenu == WorkOrderContextMenu.HideContextMenu)
            {
                // Passes the work order code, or null when there is no work order.
                this.ExitEditMode(ViewModel.WorkOrder?.Code);
                ((DetailsFragment)ParentFragment).ExitEditMode();

                // Moving focus to the parts layout takes it off whichever field was being edited.
                _detailLayout.RequestFocus();
            }
        }

        /// <summary>
        /// Does nothing when feedback can't be edited or the order is already completed. Otherwise
        /// it opens the picker at the current CompletedOn.
        /// </summary>
        private async void OnTimeCompletedClick(object sender, EventArgs args)
        {
            if (!ViewModel.CanEditFeedback)
                return;

            if (ViewModel.WorkOrder.MobileStatus == Models.MobileStatus.Completed)
                return;

            var pickerResult = await Activity.ShowDateTimePickerDialogAsync(ViewModel.WorkOrder.CompletedOn, true);
            // A cancelled picker leaves CompletedOn unchanged.
            if (!pickerResult.IsCancelled)
            {
                ViewModel.WorkOrder.CompletedOn = pickerResult.DateTimePicked;
            }
        }

        /// <summary>
        /// Same rules as the completed-time handler, but it reads and writes WorkStartedOn.
        /// </summary>
        private async void OnTimeStartedClick(object sender, EventArgs args)
        {
            if (!ViewModel.CanEditFeedback)
                return;

            if (ViewModel.WorkOrder.MobileStatus == Models.MobileStatus.Completed)
                return;

            var pickerResult = await Activity.ShowDateTimePickerDialogAsync(ViewModel.WorkOrder.WorkStartedOn, true);
            if (!pickerResult.IsCancelled)
            {
                ViewModel.WorkOrder.WorkStartedOn = pickerResult.DateTimePicked;
            }
        }
    }
}
