/*
 * Lists a work order's documents and drives a contextual action bar for the selected document from
 * the view model's ContextMenu state. Presentation hints and OnResume feed that state into
 * OnContextMenuChange, which starts or finishes the action mode and suspends or resumes navigation
 * in the parent DetailsFragment. Action bar clicks run the matching view model commands. When the
 * action mode is destroyed, the fragment tells the view model to hide the menu. The list uses
 * WorkOrderDocumentsAdapter and can switch to a two-column grid.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Extensions;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.DocumentsFragment")]
    public class DocumentsFragment : MxpFragment, ActionMode.ICallback
    {
        /// <summary>
        /// The action mode that is currently shown, or null when there is none; the null check in
        /// OnContextMenuChange keeps a second one from starting.
        /// </summary>
        private ActionMode _actionMode;

        public DocumentsFragment()
        {
        }

        public DocumentsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Maps each action bar item to one view model command and returns true to mark the click
        /// as handled; an unknown item id returns false.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_copy:
                    DocumentsViewModel.CopyDocumentCommand.Execute();
                    return true;
                case Resource.Id.action_delete:
                    DocumentsViewModel.DeleteDocumentCommand.Execute();
                    return true;
                case Resource.Id.action_rename:
                    DocumentsViewModel.RenameDocumentCommand.Execute();
                    return true;
                case Resource.Id.action_lock:
                    DocumentsViewModel.LockDocumentCommand.Execute();
                    return true;
                case Resource.Id.action_email:
                    DocumentsViewModel.EmailDocumentCommand.Execute();
                    return true;
            }

            return false;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // The menu is inflated only in the show-actions state; in any other state the mode
            // starts with an empty menu and no title.
            if (DocumentsViewModel.ContextMenu == WorkOrderDocumentsContextMenu.ShowWorkOrderDocumentsActions)
            {
                mode.MenuInflater.Inflate(Resource.Menu.document_items_toggle_favorites_menu, menu);

                menu.TranslateItem(Resource.Id.action_copy, AppResources.ButtonCopyDocument);
                menu.TranslateItem(Resource.Id.action_delete, AppResources.ButtonDelete);
                menu.TranslateItem(Resource.Id.action_rename, AppResources.ButtonRenameDocument);
                menu.TranslateItem(Resource.Id.action_lock, AppResources.ButtonLockDocument);
                menu.TranslateItem(Resource.Id.action_email, AppResources.ButtonEmailDocument);

                // Email is left out here, so it stays visible even when CanEditDocuments is false,
                // while copy, delete, rename and lock are hidden.
                menu.SetItemVisible(Resource.Id.action_delete, DocumentsViewModel.CanEditDocuments);
                menu.SetItemVisible(Resource.Id.action_copy, DocumentsViewModel.CanEditDocuments);
                menu.SetItemVisible(Resource.Id.action_rename, DocumentsViewModel.CanEditDocuments);
                menu.SetItemVisible(Resource.Id.action_lock, DocumentsViewModel.CanEditDocuments);

                // The title is the selected document's name, or null when the view model is not
                // the concrete DocumentsViewModel or the selection is not a DocumentItemViewModel.
                var document = ((ViewModel as ViewModels.DocumentsViewModel)?.SelectedItem as DocumentItemViewModel)?.Document;

                mode.Title = document?.Name;
            }

            return true;
        }

        /// <summary>
        /// Runs whether the mode is closed by the user or through code, so the view model always
        /// learns that the menu is gone.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            OnHideContextMenu();
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return true;
        }

        public override string ViewModelTag => "WorkOrder_DocumentsTab";

        private IDocumentsViewModel DocumentsViewModel => ViewModel as IDocumentsViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Shows the work order code next to the up indicator; a missing view model or work
            // order passes null.
            this.SetHomeAsUpIndicator(DocumentsViewModel?.WorkOrder?.Code);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.work_order_data_documents_fragment, inflater, container, false);

            var recyclerView = view.FindViewById<MxpRecyclerView>(Resource.Id.recycler_view);

            var adapter = new WorkOrderDocumentsAdapter((MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)BindingContext);

            recyclerView.Adapter = adapter;

            // The useGridView boolean resource picks a two-column grid. Otherwise this method sets
            // no layout manager.
            if (Resources.GetBoolean(Resource.Boolean.useGridView))
            {
                var layout = new GridLayoutManager(Context, 2);

                // The lookup lets some rows span both columns; see DocumentsSpanSizeLookup.
                layout.SetSpanSizeLookup(new DocumentsSpanSizeLookup(adapter));

                recyclerView.SetLayoutManager(layout);
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (DocumentsViewModel != null)
            {
                // Passing resumed as true restarts the action mode if needed but does not suspend
                // or resume the parent's navigation a second time.
                OnContextMenuChange(DocumentsViewModel.ContextMenu, true);
            }
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // The sort action stays hidden whenever this fragment prepares the options menu.
            menu.SetItemVisible(Resource.Id.action_sort, false);
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            // A context menu hint is consumed here and never reaches the base class.
            if (hint is WorkOrderDocumentsContextMenuHint contextHint)
            {
                OnContextMenuChange(contextHint.ContextMenu);

                return;
            }

            // A selection change is handled only while an action mode is open; if the count drops
            // to zero, the mode is torn down through the same path the runtime uses.
            if (hint is Core.Hints.ListViewSelectedItemsChangedHint selectedHint && _actionMode != null)
            {
                if (selectedHint.SelectedItemCount == 0)
                {
                    OnDestroyActionMode(_actionMode);
                }

                return;
            }

            base.OnChangePresentation(hint);
        }

        /// <summary>
        /// ParentFragment must be a DetailsFragment, or the cast throws. Navigation is suspended
        /// while the actions are shown and resumed when they are hidden.
        /// </summary>
        private void OnContextMenuChange(WorkOrderDocumentsContextMenu contextMenu,
            bool resumed = false)
        {
            if (contextMenu == WorkOrderDocumentsContextMenu.ShowWorkOrderDocumentsActions)
            {
                if (_actionMode == null)
                {
                    _actionMode = Activity.StartActionMode(this);
                }

                if (!resumed)
                {
                    ((DetailsFragment) ParentFragment).SuspendNavigation();
                }
            }
            else if (contextMenu == WorkOrderDocumentsContextMenu.HideContextMenu)
            {
                // The field is cleared after Finish so a later show-actions state can start a new
                // mode.
                if (_actionMode != null)
                {
                    _actionMode.Finish();

                    _actionMode = null;
                }

                if (!resumed)
                {
                    ((DetailsFragment) ParentFragment).ResumeNavigation();
                }
            }
        }

        /// <summary>
        /// Finishes the mode, clears the field and runs HideContextMenuCommand so the view model's
        /// state matches the screen.
        /// </summary>
        private void OnHideContextMenu()
        {
            _actionMode.Finish();
            _actionMode = null;
            DocumentsViewModel?.HideContextMenuCommand.Execute();
        }
        
        /// <summary>
        /// Returns how many of the grid's two columns a row uses, based on the adapter's current
        /// items and view types.
        /// </summary>
        private class DocumentsSpanSizeLookup : GridLayoutManager.SpanSizeLookup
        {
            public DocumentsSpanSizeLookup(WorkOrderDocumentsAdapter adapter)
            {
                Adapter = adapter;
            }

            private WorkOrderDocumentsAdapter Adapter { get; }

            public override int GetSpanSize(int position)
            {
                var size = 1;

                // An empty list spans both columns so the empty view fills the full width.
                if (Adapter.ItemsSource.Count() == 0)
                {
                    size = 2;
                }
                else if (Adapter.GetItemViewType(position) == 1)
                {
                    size = 2;
                }

                return size;
            }
        }
    }
}
