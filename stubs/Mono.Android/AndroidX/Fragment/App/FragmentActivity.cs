// Stand-in for AndroidX.Fragment (Android host): FragmentActivity, an activity whose support fragment manager
// follows its lifecycle and shares its options menu and activity results with the fragments.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        private readonly Dictionary<int, (Fragment Fragment, int RequestCode)> _fragmentRequests = new Dictionary<int, (Fragment, int)>();
        private bool _created;
        private int _nextRequestIndex;

        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // savedInstanceState is not used to recreate fragments here, unlike AndroidX, which
            // restores the saved fragments when the activity is created.
            SupportFragmentManager.DispatchState(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_created)
            {
                _created = true;
                SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
            }

            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.DispatchState(Fragment.Resumed);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.DispatchState(Fragment.Initializing);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The manager is not marked as having saved its state (its IsStateSaved stays false),
            // so later commits do not throw as they do in AndroidX.
            SupportFragmentManager.SaveAllState(outState);
        }

        /// <summary>Back pops the fragment back stack first (as the activity's back dispatcher does); with none the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0 && SupportFragmentManager.PopBackStackImmediate())
                return;
            base.OnBackPressed();
        }

        internal override bool OnCreatePanelMenu(IMenu menu)
        {
            var show = OnCreateOptionsMenu(menu);
            return SupportFragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater) | show;
        }

        internal override bool OnPreparePanel(IMenu menu)
        {
            var show = OnPrepareOptionsMenu(menu);
            return SupportFragmentManager.DispatchPrepareOptionsMenu(menu) | show;
        }

        public override bool OnMenuItemSelected(IMenuItem item) =>
            base.OnMenuItemSelected(item) || SupportFragmentManager.DispatchOptionsItemSelected(item);

        /// <summary>Starts an activity for a fragment: the result comes back to that fragment's OnActivityResult.</summary>
        public void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            if (requestCode < 0)
            {
                StartActivity(intent);
                return;
            }

            if ((requestCode & 0xffff0000) != 0)
                throw new Java.Lang.IllegalArgumentException("Can only use lower 16 bits for requestCode");
            var index = ++_nextRequestIndex;
            _fragmentRequests[index] = (fragment, requestCode);
            StartActivityForResult(intent, (index << 16) + requestCode);
        }

        internal override void DispatchActivityResult(int requestCode, Result resultCode, Intent data) =>
            OnActivityResult(requestCode, resultCode, data);

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var index = requestCode >> 16;
            if (index != 0 && _fragmentRequests.TryGetValue(index, out var request))
            {
                _fragmentRequests.Remove(index);
                request.Fragment.OnActivityResult(request.RequestCode, (int)resultCode, data);
                return;
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
