/*
 * Lists a work order's downtimes in a bound fragment with add and delete actions in the options
 * menu. Add visibility follows StateRules.CanAddWorkOrderDowntime and context-menu hints. Delete
 * stays hidden until a selection hint reports a selected downtime. The menu is captured in
 * OnPrepareOptionsMenu, so hints that arrive earlier leave visibility unchanged. On back, a close
 * event carrying the downtime count is published through Messenger and the press is left
 * unhandled.
 */
using Android.Runtime;
using Android.Views;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.Hints;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderDowntimesFragment")]
    public class WorkOrderDowntimesFragment : MxpFragment
    {
        /// <summary>
        /// Captured in OnPrepareOptionsMenu rather than at creation; every use checks it for null.
        /// </summary>
        private IMenu _menu;

        public WorkOrderDowntimesFragment() : base() { }

        public WorkOrderDowntimesFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        public override string ViewModelTag => "ViewWorkOrderDowntimes";

        protected IWorkOrderDowntimesViewModel WorkOrderDowntimesViewModel => ViewModel as IWorkOrderDowntimesViewModel;

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.SetHomeAsUpIndicator(ResolveDowntimesTitle());
        }

        public override bool OnBackPressed()
        {
            // The count falls back to 0 when the view model or its downtime list is null, so the
            // event then carries 0.
            int count = WorkOrderDowntimesViewModel?.WorkOrderDowntimes?.Count ?? 0;

            Messenger.Publish(new WorkOrderDowntimesOnCloseEvent(this, new WorkOrderDowntimesOnCloseEventArgs(count)));

            // Returning false leaves the back press unhandled after the event has been published.
            return false;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.add_delete_menu, menu);

            menu.TranslateItem(Resource.Id.add_action, AppResources.ButtonAdd);
            // Add starts out visible according to StateRules, while delete always starts hidden
            // until a selection enables it.
            menu.SetItemVisible(Resource.Id.add_action, WorkOrderDowntimesViewModel.StateRules.CanAddWorkOrderDowntime);
            menu.TranslateItem(Resource.Id.delete_action, AppResources.ButtonDelete);
            menu.SetItemVisible(Resource.Id.delete_action, false);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return BindingInflate(Resource.Layout.fragment_downtimes, inflater, container, false);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.add_action:
                    WorkOrderDowntimesViewModel.AddWorkOrderDowntimeCommand.Execute(null);
                    return true;

                case Resource.Id.delete_action:
                    // The async command is started and its task discarded, so the item is reported
                    // handled at once.
                    var _ = WorkOrderDowntimesViewModel.DeleteWorkOrderDowntimeCommand.ExecuteAsync(null);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            _menu = menu;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (WorkOrderDowntimesViewModel != null)
            {
                OnWorkOrderDowntimesContextMenuChange(WorkOrderDowntimesViewModel.ContextMenu);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            // The branches are exclusive, so each hint takes at most one path; the base handler
            // runs for all hints afterwards.
            if (hint is WorkOrderDowntimesContextMenuHint contextHint)
            {
                OnWorkOrderDowntimesContextMenuChange(contextHint.ContextMenu);
            }
            else if (hint.TryCast<ListViewSelectedItemsChangedHint>(out var selectedItemChangedHint))
            {
                ListViewSelectedItemsChange(selectedItemChangedHint);
            }
            else if (hint.TryCast<WorkOrderDowntimesGeneralHint>(out var generalHint))
            {
                // The title is reset only for ShowTitle, but add visibility is refreshed for every
                // general hint.
                if (generalHint.ContextMenu == WorkOrderDowntimesGeneral.ShowTitle)
                {
                    SupportActionBar.Title = ResolveDowntimesTitle();
                }
                _menu?.SetItemVisible(Resource.Id.add_action, WorkOrderDowntimesViewModel.StateRules.CanAddWorkOrderDowntime);
            }

            base.OnChangePresentation(hint);
        }

        private void ListViewSelectedItemsChange(ListViewSelectedItemsChangedHint selectedItemChangedHint)
        {
            int count = selectedItemChangedHint.SelectedItemCount;
            WorkOrderDowntime item = WorkOrderDowntimesViewModel?.SelectedWorkOrderDowntimeItem?.WorkOrderDowntime;
            // Delete shows only when at least one row is selected and the view model has a
            // selected downtime; e.g. a count of 2 with no selected item still hides it.
            if (count > 0 && item != null && _menu != null)
            {
                _menu.SetItemVisible(Resource.Id.delete_action, true);
            }
            else
            {
                // This branch also runs when _menu is null; in that case there is nothing to hide
                // yet.
                _menu?.SetItemVisible(Resource.Id.delete_action, false);
            }
        }

        private void OnWorkOrderDowntimesContextMenuChange(WorkOrderDowntimesContextMenu contextMenu)
        {
            // Before the menu is first prepared, the state is ignored here, and
            // OnCreateOptionsMenu sets add visibility from StateRules instead.
            if (_menu == null)
                return;

            if (contextMenu == WorkOrderDowntimesContextMenu.ShowAddButton)
            {
                _menu.SetItemVisible(Resource.Id.add_action, true);
            }
            else if (contextMenu == WorkOrderDowntimesContextMenu.HideAddButton)
            {
                _menu.SetItemVisible(Resource.Id.add_action, false);
            }
        }

        private string ResolveDowntimesTitle()
        {
            // Gives the label followed by the work order code in parentheses, e.g. code 42 yields
            // "label (42)"; a missing view model, work order or code leaves empty parentheses.
            return $"{AppResources.LabelDowntimes} ({WorkOrderDowntimesViewModel?.WorkOrder?.Code})";
        }
    }
}
