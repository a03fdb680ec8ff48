/*
 * Shows the asset lookup step of a wizard. It inflates a bound wizard-step layout, turns on the
 * fragment's options menu and shows the toolbar's home button. Once the activity exists, it puts
 * the view model's Title in the action bar.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Binding.Views;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// The registered Java name lets Android find this fragment by that name and re-create it,
    /// which it does through the empty constructor below.
    /// </summary>
    [Register("velnovel.mobile.workmanager.views.AssetLookupFragment")]
    public class AssetLookupFragment : MxpWizardStepFragment
    {
        public AssetLookupFragment()
        {
        }

        public AssetLookupFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override string ViewModelTag => "AssetLookup";
        /// <summary>
        /// This is null when the bound view model is not an AssetLookupViewModel, and
        /// OnActivityCreated reads Title from it without a null check.
        /// </summary>
        public AssetLookupViewModel AssetLookupViewModel => ViewModel as AssetLookupViewModel;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            base.SupportActionBar.Title = AssetLookupViewModel.Title;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            Activity?.ShowToolBarHome(true);
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_wizard_step_info,
                inflater,
                container,
                false);

            return view;
        }
    }
}
