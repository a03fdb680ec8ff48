/*
 * Shows the work order errors in a title-less dialog whose error groups expand or collapse in
 * response to messenger events. The dialog takes three quarters of the screen width on tablets and
 * three quarters of the height on phones. The subscription to toggle events is created in OnResume
 * and disposed in OnPause, so groups change only while the dialog is resumed. Each toggle uses the
 * adapter created in OnCreateView.
 */
using System;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core.Controls;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Events;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [global::Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderErrorsDialogFragment")]
    public class WorkOrderErrorsDialogFragment : MxpDialogFragment
    {
        private WorkOrderErrorsAdapter _adapter;
        private MvxSubscriptionToken _toggleGroupErrorsToken;

        public WorkOrderErrorsDialogFragment()
        {
        }

        public WorkOrderErrorsDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Removes the dialog's title bar; the dialog is closed through the close button in the
            // layout.
            SetStyle(StyleNoTitle, 0);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = this.BindingInflate(Resource.Layout.WorkOrderErrorsDialogFragment, inflater, container, false);

            MxpRecyclerView errorList = root.FindViewById<MxpRecyclerView>(Resource.Id.errorList);
            // Kept in a field because OnToggleErrorGroup changes groups through this adapter.
            _adapter = new WorkOrderErrorsAdapter((IMvxAndroidBindingContext)BindingContext);
            errorList.Adapter = _adapter;

            ImageButton closeButton = root.FindViewById<ImageButton>(Resource.Id.closeButton);
            closeButton.Click += (sender, args) => Dismiss();

            return root;
        }

        public override void OnPause()
        {
            // Disposing the token ends the subscription made in OnResume.
            _toggleGroupErrorsToken.Dispose();
            base.OnPause();
        }

        public override void OnResume()
        {
            // Tablets constrain width and phones constrain height, each to 0.75 of the screen.
            if (Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                this.SetWidth(0.75f, -1);
            }
            else
            {
                this.SetHeight(0.75f, -1);
            }

            base.OnResume();

            // Subscribed on the main thread so that adapter changes from the handler happen on the
            // UI thread.
            _toggleGroupErrorsToken = Messenger.SubscribeOnMainThread<ToggleWorkOrderErrorGroupEvent>(OnToggleErrorGroup);
        }

        private void OnToggleErrorGroup(ToggleWorkOrderErrorGroupEvent @event)
        {
            // The event's args carry the group and its new expanded state, and the adapter is told
            // to match that state.
            if (@event.Args.IsExpanded)
            {
                _adapter.ExpandGroup(@event.Args);
            }
            else
            {
                _adapter.CollapseGroup(@event.Args);
            }
        }
    }
}
