/*
 * Shows the login view model in a dialog fragment whose layout is inflated through MvvmCross
 * binding. Once the activity exists, it applies the full-screen animation and dims the background
 * at 0.15. On every resume it sizes the dialog by device class and sets the title from the view
 * model.
 */
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.LoginFragment")]
    public class LoginFragment : MxpDialogFragment<LoginViewModel>
    {
        public LoginFragment()
        {
        }

        /// <summary>
        /// JNI constructor, used by the Xamarin runtime to wrap an existing Java instance of this
        /// fragment.
        /// </summary>
        public LoginFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.Animate(Resource.Style.FullScreenAnimation).DimBackground(0.15f);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return BindingInflate(Resource.Layout.FragmentLogin, inflater, container, false);
        }

        public override void OnResume()
        {
            // Sizing applies only when a dialog exists; the title is set either way.
            if (Dialog != null)
            {
                // Tablets get half the width and phones half the height; both calls pass -1 as the
                // second argument.
                if (Resources.GetBoolean(Resource.Boolean.IsTablet))
                {
                    this.SetWidth(0.5f, -1);
                }
                else
                {
                    this.SetHeight(0.5f, -1);
                }
            }

            this.SetTitle(ViewModel?.Title);

            base.OnResume();
        }
    }
}
