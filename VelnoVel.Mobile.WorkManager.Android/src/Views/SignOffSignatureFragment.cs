/*
 * Base wizard-step fragment for a sign-off signature, shared by the client and contractor
 * subclasses through IsClientSignature. OnCreateView uses that flag to choose the layout and its
 * two image views, and wires a tap on either image to the sign command. The options menu offers a
 * clear action, shown only while the sign command can run for that party. Both commands take the
 * flag as their parameter, so one SignOffViewModel handles both parties.
 */
using System;
using Android.OS;
using Android.Widget;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    public abstract class SignOffSignatureFragment : MxpWizardStepFragment
    {
        /// <summary>
        /// Assigned in OnCreateView from whichever layout the flag chose, and its bitmap is removed
        /// when the clear action runs.
        /// </summary>
        private ImageView _imageViewSignature;
        private ImageView _imageViewWatermark;

        /// <summary>
        /// Chooses the layout, the image view ids and the parameter given to SignCommand and
        /// ClearSignatureCommand.
        /// </summary>
        protected abstract bool IsClientSignature { get; }

        protected SignOffSignatureFragment()
        {
        }

        protected SignOffSignatureFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null when ViewModel is absent or is not a SignOffViewModel; OnPrepareOptionsMenu returns
        /// early in that case.
        /// </summary>
        protected SignOffViewModel SignOffViewModel => ViewModel as SignOffViewModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag Android does not call the options-menu callbacks below for this
            // fragment.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(Android.Views.IMenu menu, Android.Views.MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.menu_sign, menu);

            menu.TranslateItem(Resource.Id.action_clear, AppResources.ButtonClear);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            Android.Views.View view;
            // The client and contractor layouts use different view ids, so each branch looks up
            // its own pair of images.
            if (IsClientSignature)
            {
                view = BindingInflate(Resource.Layout.fragment_sign_off_client_signature, inflater, container, false);
                _imageViewWatermark = view.FindViewById<ImageView>(Resource.Id.imageViewClientWatermark);
                _imageViewSignature = view.FindViewById<ImageView>(Resource.Id.imageViewClientSignature);
            }
            else
            {
                view = BindingInflate(Resource.Layout.fragment_sign_off_contractor_signature, inflater, container, false);
                _imageViewWatermark = view.FindViewById<ImageView>(Resource.Id.imageViewContractorWatermark);
                _imageViewSignature = view.FindViewById<ImageView>(Resource.Id.imageViewContractorSignature);
            }

            // A tap on either the watermark or the signature image starts signing.
            _imageViewWatermark.Click += ImageViewSignature_Click;
            _imageViewSignature.Click += ImageViewSignature_Click;

            return view;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_clear)
            {
                SignOffViewModel.ClearSignatureCommand.Execute(IsClientSignature);

                // The view model's signature is cleared first, then the displayed bitmap is
                // removed here.
                _imageViewSignature.SetImageBitmap(null);

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(Android.Views.IMenu menu)
        {
            // The menu can be prepared before a SignOffViewModel is bound; the clear item then
            // keeps its inflated visibility.
            if (SignOffViewModel == null)
            {
                return;
            }

            // Clear is offered only when signing is currently allowed for this party.
            var canSign = SignOffViewModel.SignCommand.CanExecute(IsClientSignature);
            menu.SetItemVisible(Resource.Id.action_clear, canSign);
        }

        private void ImageViewSignature_Click(object sender, EventArgs eventArgs)
        {
            // Checked first so that a tap does nothing while signing is not allowed.
            if (SignOffViewModel.SignCommand.CanExecute(IsClientSignature))
            {
                SignOffViewModel.SignCommand.Execute(IsClientSignature);
            }
        }
    }
}
