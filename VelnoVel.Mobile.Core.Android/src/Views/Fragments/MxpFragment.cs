/*
 * Base fragment for Mxp screens that ties an AndroidX fragment to MvvmCross bindings and an Mxp
 * view model. Lifecycle overrides forward to shared IMxpFragment helpers that load and save the
 * data context, keep the binding context's inflater current, report visibility and clear bindings.
 * Presentation hints reach OnChangePresentation only while the fragment is visible and owns the
 * hint's view model. The base handling refreshes the toolbar and hides the soft keyboard. Services
 * such as the presenter and the activity result handler are resolved from Mxp.IoC on each access.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public abstract class MxpFragment : Fragment, IMxpFragment
    {
        private object _dataContext;

        protected MxpFragment()
        {
        }

        /// <summary>
        /// Constructor used by the Xamarin runtime when it re-creates the managed peer of an
        /// existing Java object.
        /// </summary>
        protected MxpFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        public virtual void ChangePresentation(IMxpPresentationHint hint)
        {
            // Hidden fragments drop hints instead of queueing them.
            if (!IsVisible)
                return;

            if (this.OwnsDataContext(hint.ViewModel))
                OnChangePresentation(hint);
        }

        public virtual string ViewModelTag => Tag;

        public virtual bool OnBackPressed() { return false; }

        public async Task<MxpActivityResult> StartActivityForResultAsync(Intent intent, int requestCode)
        {
            return await ActivityResultHandler.StartActivityForResultAsync(this, intent, requestCode);
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                // Until a binding context exists the value is only stored.
                // EnsureBindingContextIsSet later creates the context with it.
                if (BindingContext != null) 
                    BindingContext.DataContext = value;
            }
        }

        public IMxpViewModel ViewModel
        {
            get { return DataContext as IMxpViewModel; }
            set
            {
                DataContext = value;
                // Setting null clears the context without calling OnViewModelSet.
                if (value != null) OnViewModelSet();
            }
        }

        /// <summary>
        /// Null while the fragment is not attached to an activity.
        /// </summary>
        public ActionBar SupportActionBar => Activity?.SupportActionBar();

        protected IMxpViewPresenter ViewPresenter => Mxp.IoC.Resolve<IMxpViewPresenter>();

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
            // Runs before base.OnCreate and before OnViewCreate loads the data context, so
            // whatever it initialises is ready for both of those steps.
            this.OnBootstrapperInitialize();
            base.OnCreate(savedInstanceState);
            this.OnViewCreate(savedInstanceState);
        }

        public override void OnDestroyView()
        {
            // Bindings are cleared before the base destroys the view.
            this.OnViewDestroy();
            base.OnDestroyView();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Visibility is reported after the base pause.
            this.OnViewIsVisible(false);
        }

        public override void OnResume()
        {
            base.OnResume();
            this.OnViewIsVisible(true);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The data context is written into the same bundle that is later passed to OnCreate,
            // where OnViewCreate loads it back.
            this.SaveDataContext(outState);
            base.OnSaveInstanceState(outState);
        }
        
        protected virtual void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is RefreshToolBarHint)
            {
                // Invalidating the options menu makes the activity rebuild it. A null title leaves
                // the current toolbar title unchanged.
                Activity?.InvalidateOptionsMenu();
                if (((RefreshToolBarHint)hint).Title != null) this.SetToolBarTitle(((RefreshToolBarHint)hint).Title);
            }
            else if (hint is HideKeyboardHint && View != null)
            {
                // The window token needs a view, which the condition above guarantees. Hints of
                // any other type fall through with no effect.
                var inputManager = (InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal disposes the view model and clears bindings.
            if (disposing)
                this.OnViewDispose();
            base.Dispose(disposing);
        }

        protected View BindingInflate(int resourceId, LayoutInflater inflater, ViewGroup viewGroup, bool attachToParent)
        {
            this.EnsureBindingContextIsSet(inflater);
            // The cast holds for contexts created by EnsureBindingContextIsSet. A BindingContext
            // assigned from elsewhere must also implement IMvxAndroidBindingContext.
            return ((IMvxAndroidBindingContext)BindingContext).BindingInflate(resourceId, viewGroup, attachToParent);
        }
    }

    public abstract class MxpFragment<T> : MxpFragment
        where T : class, IMxpViewModel
    {
        protected MxpFragment()
        {
        }

        protected MxpFragment(IntPtr javaReference, JniHandleOwnership transfer)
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
