/*
 * Settings-screen base that takes part in the same view-model plumbing as the other Mxp views.
 * Each lifecycle override calls its matching helper (bootstrap, create, visibility, save, destroy,
 * dispose) at a fixed point relative to the base call.
 */
using System;
using Android.OS;
using Android.Runtime;
using AndroidX.Preference;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    /// <summary>
    /// A settings screen bound to its view model the way MxpFragment is: the view model is loaded in OnCreate and its
    /// state kept in OnSaveInstanceState.
    /// </summary>
    public abstract class MxpPreferenceFragment : PreferenceFragmentCompat, IMxpFragment
    {
        /// <summary>
        /// Holds the data context even while BindingContext is null; the setter copies it into the
        /// binding context only when one exists.
        /// </summary>
        private object _dataContext;

        protected MxpPreferenceFragment()
        {
        }

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object.
        /// </summary>
        protected MxpPreferenceFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        public virtual string ViewModelTag => Tag;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                if (BindingContext != null)
                    BindingContext.DataContext = value;
            }
        }

        public IMxpViewModel ViewModel
        {
            // Null when the data context is anything other than an IMxpViewModel.
            get => DataContext as IMxpViewModel;
            set => DataContext = value;
        }

        public virtual bool OnBackPressed() => false;

        public virtual void ChangePresentation(IMxpPresentationHint hint)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Bootstrap runs before base.OnCreate and view creation after it, the same order
            // MxpActivity uses.
            this.OnBootstrapperInitialize();
            base.OnCreate(savedInstanceState);
            this.OnViewCreate(savedInstanceState);
        }

        public override void OnDestroyView()
        {
            this.OnViewDestroy();
            base.OnDestroyView();
        }

        public override void OnPause()
        {
            base.OnPause();
            this.OnViewIsVisible(false);
        }

        public override void OnResume()
        {
            base.OnResume();
            this.OnViewIsVisible(true);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The data context is written into outState before the base writes its own state.
            this.SaveDataContext(outState);
            base.OnSaveInstanceState(outState);
        }

        protected override void Dispose(bool disposing)
        {
            // Runs only on an explicit Dispose, not when disposing is false.
            if (disposing)
                this.OnViewDispose();
            base.Dispose(disposing);
        }
    }
}
