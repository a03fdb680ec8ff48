/*
 * Base dialog fragment that connects an AppCompat dialog to MvvmCross bindings and an Mxp view
 * model. Its lifecycle overrides forward to the shared IMxpFragment extension helpers, so dialogs
 * and regular fragments load, bind, report visibility and tear down the same way. DataContext
 * holds the bound object and pushes it into BindingContext once one exists. ViewModel is a typed
 * view over DataContext, and the generic subclass narrows that type further. Activity results are
 * routed through an IMxpActivityResultHandler that is resolved on every access.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public abstract class MxpDialogFragment : AppCompatDialogFragment, IMxpFragment
    {
        private object _dataContext;

        protected MxpDialogFragment()
        {
        }

        /// <summary>
        /// Constructor used by the Xamarin runtime when it re-creates the managed peer of an
        /// existing Java object.
        /// </summary>
        protected MxpDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Defaults to the fragment's tag.
        /// </summary>
        public virtual string ViewModelTag => Tag;

        public virtual void ChangePresentation(IMxpPresentationHint hint)
        {
            // Hints are ignored unless the dialog is visible and owns the view model named in the
            // hint.
            if (IsVisible && this.OwnsDataContext(hint.ViewModel))
                OnChangePresentation(hint);
        }

        /// <summary>
        /// Returning false reports that the press was not handled.
        /// </summary>
        public virtual bool OnBackPressed() { return false; }

        public async Task<MxpActivityResult> StartActivityForResultAsync(Intent intent, int requestCode)
        {
            // The returned task completes through the handler, which OnActivityResult feeds.
            return await ActivityResultHandler.StartActivityForResultAsync(this, intent, requestCode);
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                // Before a binding context exists the value is only stored.
                // EnsureBindingContextIsSet later builds the context with it.
                if (BindingContext != null) BindingContext.DataContext = value;
            }
        }

        public IMxpViewModel ViewModel
        {
            get { return DataContext as IMxpViewModel; }
            set
            {
                DataContext = value;
                // The hook runs only for non-null values, so clearing the view model unbinds
                // without notifying subclasses.
                if (value != null) OnViewModelSet();
            }
        }

        private IMxpActivityResultHandler ActivityResultHandler
        {
            get { return Mxp.IoC.Resolve<IMxpActivityResultHandler>(); }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every result is forwarded to the handler after the base call, whatever the request
            // code.
            ActivityResultHandler.HandleActivityResult(requestCode, resultCode, data);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // OnViewCreate runs here and again in OnCreateDialog. On the second pass the binding
            // context already exists, so only its layout inflater holder is replaced.
            this.OnViewCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Runs before the base builds the dialog, so bindings are ready for any inflation the
            // dialog does.
            this.OnViewCreate(savedInstanceState);
            return base.OnCreateDialog(savedInstanceState);
        }

        public override void OnDestroyView()
        {
            // Bindings are cleared while the view still exists, before the base tears it down.
            this.OnViewDestroy();
            base.OnDestroyView();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Visibility is reported after the base lifecycle call has completed.
            this.OnViewIsVisible(false);
        }

        public override void OnResume()
        {
            base.OnResume();
            this.OnViewIsVisible(true);
        }

        protected virtual void OnChangePresentation(IMxpPresentationHint hint)
        {
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal disposes the view model and clears bindings, which ties the
            // view model's lifetime to this fragment.
            if (disposing)
                this.OnViewDispose();
            base.Dispose(disposing);
        }

        protected View BindingInflate(int resourceId, LayoutInflater inflater, ViewGroup viewGroup, bool attachToParent)
        {
            this.EnsureBindingContextIsSet(inflater);
            // The cast holds for contexts created by EnsureBindingContextIsSet. A BindingContext
            // assigned from elsewhere must also implement IMvxAndroidBindingContext, or this cast
            // throws.
            return ((IMvxAndroidBindingContext)BindingContext).BindingInflate(resourceId, viewGroup, attachToParent);
        }
    }

    public abstract class MxpDialogFragment<T> : MxpDialogFragment
        where T : class, IMxpViewModel
    {
        protected MxpDialogFragment()
        {
        }

        protected MxpDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public new T ViewModel
        {
            // Returns null when the stored view model is not a T.
            get { return (base.ViewModel as T); }
            set { base.ViewModel = value; }
        }
    }
}
