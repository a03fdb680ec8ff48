/*
 * Shows a spare's details as a bound fragment whose toolbar and options menu follow the view
 * model's ContextMenu state. In edit state the menu holds a save action and back discards changes.
 * In any other state it holds a delete action whose visibility tracks StateRules.EditEnabled.
 * State changes arrive as presentation hints or are reapplied in OnResume, and both paths go
 * through OnContextMenuChange. Its edit-mode helpers invalidate the options menu, so Android
 * rebuilds it through OnCreateOptionsMenu for the new state.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Hints;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.SpareDetailsFragment")]
    public class SpareDetailsFragment : MxpFragment
    {
        /// <summary>
        /// Set only in OnCreateOptionsMenu; the update-button hint handler uses it, so it is null
        /// until the menu has first been built.
        /// </summary>
        private IMenu _menu;

        public SpareDetailsFragment() : base() { }

        public SpareDetailsFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        /// <summary>
        /// Null when the bound view model is not a SpareDetailViewModel; only OnResume checks for
        /// that before using it.
        /// </summary>
        private SpareDetailViewModel SpareViewModel => ViewModel as SpareDetailViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.SetHomeAsUpIndicator(ResolveSpareTitle());
        }

        public override bool OnBackPressed()
        {
            // Returning true consumes the back press only while editing, after the discard command
            // runs; otherwise false reports it as unhandled.
            if (SpareViewModel.ContextMenu == SpareDetailsContextMenu.ShowSpareDetailsEditActions)
            {
                SpareViewModel.DiscardChangesCommand.Execute(false);
                return true;
            }

            return false;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetHomeAsUpIndicator(AppResources.LabelSpare);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Edit state gets the save menu and any other state gets the delete menu; the choice
            // stays fixed until the menu is rebuilt.
            if (SpareViewModel.ContextMenu == SpareDetailsContextMenu.ShowSpareDetailsEditActions)
            {
                inflater.Inflate(Resource.Menu.edit_save_menu, menu);

                menu.TranslateItem(Resource.Id.save_action, AppResources.ButtonSave);
            }
            else
            {
                inflater.Inflate(Resource.Menu.edit_delete_menu, menu);

                menu.TranslateItem(Resource.Id.delete_action, AppResources.ButtonDelete);
                menu.SetItemVisible(Resource.Id.delete_action, SpareViewModel.StateRules.EditEnabled);
            }

            _menu = menu;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return BindingInflate(Resource.Layout.fragment_item_details_material, inflater, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // ClassNumber with NumberFlagDecimal allows digits plus a decimal separator, e.g. 2.5;
            // the quantity field and all three layouts get the same flags.
            view.FindViewById<Android.Widget.EditText>(Resource.Id.spare_quantity).LocalizeDigits(Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal);
            view.FindViewById<MxpTextEditLayout>(Resource.Id.spare_quantity_layout).LocalizeDigits(Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal);
            view.FindViewById<MxpTextEditLayout>(Resource.Id.spare_unit_cost_layout).LocalizeDigits(Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal);
            view.FindViewById<MxpTextEditLayout>(Resource.Id.spare_extended_cost_layout).LocalizeDigits(Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Both actions return true to mark the item handled; other items fall through to
                // the base class.
                case Resource.Id.delete_action:
                    {
                        SpareViewModel.DeleteSpareCommand.Execute(null);
                        
                        return true;
                    }
                case Resource.Id.save_action:
                    {
                        SpareViewModel.SaveSpareCommand.Execute(null);
                        
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // Re-evaluated each time the menu is prepared, so an EditEnabled change shows or hides
            // delete without a full rebuild.
            menu.SetItemVisible(Resource.Id.delete_action, SpareViewModel.StateRules.EditEnabled);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (SpareViewModel != null)
            {
                // Reapplies the current state on every resume with resumed set to true; the
                // pattern proceeds only when ContextMenu holds a SpareDetailsContextMenu value.
                if (SpareViewModel.ContextMenu is SpareDetailsContextMenu menu)
                {
                    OnContextMenuChange(menu, true);
                }
            }
        }

        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            // The two hint checks are independent, and the base handler runs afterwards for every
            // hint, including ones handled here.
            if (hint is SpareDetailsContextMenuHint contextHint)
            {
                OnContextMenuChange(contextHint.ContextMenu);
            }
            if (hint is UpdateButtonVisibleStateHint)
            {
                // Refreshes delete visibility when the view model signals a StateRules change,
                // using the menu stored by OnCreateOptionsMenu.
                _menu.SetItemVisible(Resource.Id.delete_action, SpareViewModel.StateRules.EditEnabled);
            }

            base.OnChangePresentation(hint);
        }

        private void OnContextMenuChange(SpareDetailsContextMenu contextMenu, bool resumed = false)
        {
            // Only these two states change the toolbar; any other value leaves it as it is.
            if (contextMenu == SpareDetailsContextMenu.ShowSpareDetailsEditActions)
            {
                this.EnterEditMode();
                if (!resumed)
                {
                    this.EnterEditMode();
                }
                SupportActionBar.Title = ResolveSpareTitle();
            }
            else if (contextMenu == SpareDetailsContextMenu.HideContextMenu)
            {
                this.ExitEditMode(ResolveSpareTitle());
                if (!resumed)
                {
                    this.ExitEditMode(ResolveSpareTitle());
                }
            }
        }

        private string ResolveSpareTitle()
        {
            return AppResources.LabelSpare;
        }
    }
}
