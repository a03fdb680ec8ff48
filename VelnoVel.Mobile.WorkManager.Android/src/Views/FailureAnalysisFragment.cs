/*
 * Shows a failure analysis bound to IFailureAnalysisViewModel and switches the toolbar between a
 * view mode and an edit mode according to the view model's ContextMenu. The mode is applied when
 * the fragment resumes and again whenever a FailureAnalysisContextMenuHint arrives as a
 * presentation change. In edit mode the menu gets a save item, and the back button discards the
 * edit instead of leaving. Leaving by back publishes a FailureAnalysisBackNavigatedEvent on the
 * messenger.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.FloatingActionButton;
using MvvmCross;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.FailureAnalysisFragment")]
    public class FailureAnalysisFragment : MxpFragment
    {
        public FailureAnalysisFragment()
        {
        }

        public FailureAnalysisFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "ViewFailureAnalysis";

        private IFailureAnalysisViewModel FailureAnalysisViewModel => ViewModel as IFailureAnalysisViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.SetHomeAsUpIndicator(AppResources.LabelFailureAnalysis);
        }

        public override bool OnBackPressed()
        {
            // In edit mode the back press is consumed: the edit is discarded, with false as the
            // command argument, and the fragment stays.
            if (FailureAnalysisViewModel.ContextMenu is FailureAnalysisContextMenu.ShowWorkOrderEditActions)
            {
                FailureAnalysisViewModel.DiscardFailureAnalysisCommand.Execute(false);

                return true;
            }

            // Otherwise the event is published and false is returned, so this fragment does not
            // consume the back press.
            Messenger.Publish<FailureAnalysisBackNavigatedEvent>(
                new FailureAnalysisBackNavigatedEvent(this, true));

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

            // The save item is inflated only if the mode is edit at the moment the menu is built.
            if (FailureAnalysisViewModel?.ContextMenu == FailureAnalysisContextMenu.ShowWorkOrderEditActions)
            {
                inflater.Inflate(Resource.Menu.menu_save, menu);
                menu.TranslateItem(Resource.Id.menuSave, AppResources.ButtonSave);
            }
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_failure_analysis,
                inflater,
                container,
                false);

            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuSave:
                    FailureAnalysisViewModel.SaveFailureAnalysisCommand.Execute();

                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (FailureAnalysisViewModel != null)
            {
                // Passing resumed as true makes the handler apply the mode with a single
                // EnterEditMode or ExitEditMode call.
                OnFailureAnalysisContextMenuChange(FailureAnalysisViewModel.ContextMenu, true);
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is FailureAnalysisContextMenuHint failureAnalysisContextMenuHint)
            {
                OnFailureAnalysisContextMenuChange(failureAnalysisContextMenuHint.ContextMenu);
            }

            base.OnChangePresentation(hint);
        }

        private void OnFailureAnalysisContextMenuChange(
            FailureAnalysisContextMenu contextMenu,
            bool resumed = false)
        {
            // Modes other than ShowWorkOrderEditActions and HideContextMenu leave the toolbar
            // unchanged.
            if (contextMenu == FailureAnalysisContextMenu.ShowWorkOrderEditActions)
            {
                this.EnterEditMode(null);

                if (!resumed)
                {
                    this.EnterEditMode(null);
                }

                // In edit mode the title is set directly on the action bar; on exit it is passed
                // to ExitEditMode instead.
                SupportActionBar.Title = ResolveFailureAnalysisTitle();
            }
            else if (contextMenu == FailureAnalysisContextMenu.HideContextMenu)
            {
                this.ExitEditMode(ResolveFailureAnalysisTitle());

                if (!resumed)
                {
                    this.ExitEditMode(ResolveFailureAnalysisTitle());
                }
            }
        }

        private string ResolveFailureAnalysisTitle()
        {
            // Combines the label with the work order code. For example, a label "Failure analysis"
            // and code "WO-17" give "Failure analysis (WO-17)"; with no work order, the
            // parentheses are left empty.
            return AppResources.LabelFailureAnalysis + " (" +
                   FailureAnalysisViewModel.WorkOrder?.Code + ")";
        }
    }
}
