/*
 * Hosts a barcode scanner as a child fragment and ties it to the bound IBarcodeScanViewModel,
 * which supplies the scanner's texts, the action bar title and whether skipping is allowed.
 * OnCreateView creates the scanner, so the menu handlers and the pause and resume hooks, which all
 * use it, depend on the view having been created. Scanning starts on every resume and stops on
 * every pause.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using ZXing.Mobile;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.BarcodeScanFragment")]
    public class BarcodeScanFragment : MxpFragment
    {
        private BarcodeScannerFragment _scanner;

        public BarcodeScanFragment()
        {
        }

        public BarcodeScanFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private IBarcodeScanViewModel ScanViewModel => ViewModel as IBarcodeScanViewModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.menu_scan, menu);

            menu.TranslateItem(Resource.Id.menuScanTorch, AppResources.ButtonScanTorch);
            menu.TranslateItem(Resource.Id.menuScanSkip, AppResources.ButtonScanSkip);

            // The skip item shows only when the view model allows skipping; with no view model it
            // stays hidden.
            menu.SetItemVisible(Resource.Id.menuScanSkip, ScanViewModel?.CanSkipScan ?? false);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.fragment_scan, inflater, container, false);

            _scanner = new BarcodeScannerFragment();
            _scanner.TopText = ScanViewModel.TopText;
            _scanner.BottomText = ScanViewModel.BottomText;
            // Replace rather than add, so that re-creating the view swaps in the new scanner
            // instead of stacking a second one in the container.
            ChildFragmentManager.BeginTransaction().Replace(Resource.Id.scanContainer, _scanner, "BarcodeScanner")
                .Commit();

            base.SupportActionBar.Title = ScanViewModel.ScanTitle;

            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuScanSkip:
                    ScanViewModel.SkipScanCommand.Execute();

                    return true;

                case Resource.Id.menuScanTorch:
                    _scanner.ToggleTorch();

                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPause()
        {
            // Scanning stops before the base pause runs and starts only after the base resume, so
            // it runs only while the fragment is resumed.
            _scanner.StopScanning();
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            _scanner.StartScanning(null);
        }
    }
}
