/*
 * Base activity whose OnCreate runs in a fixed order: bootstrapper, base call, layout inflated
 * through an MvvmCross binding context, toolbar installed when ToolbarId is given, view model
 * loaded, and last the drawer, which needs that toolbar. Later lifecycle and menu callbacks are
 * passed on to Drawer, which gets first claim on back and options-item presses. The view model is
 * disposed only when the activity is finishing.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Tasks;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views.Fragments;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// Base activity: shows its layout with the toolbar as action bar, loads its view model from the navigation
    /// request that started it (keeping the view model's state across recreation), binds it and passes the
    /// lifecycle on to the navigation drawer.
    /// </summary>
    public abstract class MxpActivity : AppCompatActivity, IMxpActivity
    {
        /// <summary>
        /// Key of the nested bundle holding the view model's saved state inside the activity's
        /// outState; OnSaveInstanceState writes it and LoadViewModel reads it back.
        /// </summary>
        private const string ViewModelStateKey = "MxpActivityViewModel";

        private object _dataContext;

        protected MxpActivity(int layoutId)
        {
            LayoutId = layoutId;
        }

        /// <summary>
        /// Runtime wrapper constructor; LayoutId stays 0 on this path.
        /// </summary>
        protected MxpActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int LayoutId { get; }

        /// <summary>
        /// Null means no toolbar is looked up, Toolbar stays null and no support action bar is set.
        /// </summary>
        public virtual int? ToolbarId => null;

        /// <summary>
        /// Must be set before base OnCreate reaches its last step; a drawer set later misses its
        /// OnCreate and so never finds its views.
        /// </summary>
        public IMxpNavigationDrawer Drawer { get; protected set; }

        public Toolbar Toolbar { get; private set; }

        /// <summary>
        /// True from OnPause or OnSaveInstanceState until the next OnResume.
        /// </summary>
        public bool IsSuspended { get; private set; }

        public IMvxBindingContext BindingContext { get; set; }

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
            get => DataContext as IMxpViewModel;
            set => DataContext = value;
        }

        public virtual void ChangePresentation(IMxpPresentationHint hint)
        {
            // Hints aimed at another view model are ignored; only the view model this activity
            // shows is acted on.
            if (this.OwnsDataContext(hint.ViewModel))
                OnChangePresentation(hint);
        }

        public Task<MxpActivityResult> StartActivityForResultAsync(Intent intent, int requestCode)
        {
            // The task completes when OnActivityResult passes a result with the same request code
            // to the resolved handler.
            return Mxp.IoC.Resolve<IMxpActivityResultHandler>().StartActivityForResultAsync(this, intent, requestCode);
        }

        public override void OnBackPressed()
        {
            // An open drawer takes the back press first.
            if (Drawer != null && Drawer.OnBackPressed())
                return;
            base.OnBackPressed();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            Drawer?.OnConfigurationChanged(newConfig);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The drawer toggle takes the home button first while its indicator is on; otherwise
            // Home is treated as Up.
            if (Drawer != null && Drawer.OnOptionsItemSelected(item))
                return true;
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnNavigateUpOptionItemSelected();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            Drawer?.OnPrepareOptionsMenu(menu);
            return base.OnPrepareOptionsMenu(menu);
        }

        protected virtual void OnBootstrapperInitialize(Bundle savedInstanceState)
        {
            MxpBootstrapperLoader.InitialiseUI(ApplicationContext);
        }

        protected virtual void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is RefreshToolBarHint refreshToolBarHint)
            {
                // Makes the system call OnPrepareOptionsMenu again so the items are rebuilt; a
                // null Title leaves the toolbar title as it is.
                InvalidateOptionsMenu();
                if (refreshToolBarHint.Title != null)
                    this.SetToolBarTitle(refreshToolBarHint.Title);
            }
            else if (hint is HideKeyboardHint)
            {
                this.HideSoftKeyboard();
            }

            Drawer?.OnChangePresentation(hint);
        }

        /// <summary>
        /// The toolbar's Up button, when no fragment or drawer takes it: the same as back.
        /// </summary>
        protected virtual void OnNavigateUpOptionItemSelected()
        {
            // Calls base.OnBackPressed rather than the override, so Up skips the check for an open
            // drawer.
            base.OnBackPressed();
        }

        /// <summary>
        /// Lets the drawer's Up click listener reach the protected virtual, so subclass overrides
        /// still apply.
        /// </summary>
        internal void NavigateUp() => OnNavigateUpOptionItemSelected();

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every result is forwarded, whether or not it is awaited; for codes nobody waits on,
            // MxpActivityResultHandler returns false and does nothing.
            Mxp.IoC.Resolve<IMxpActivityResultHandler>().HandleActivityResult(requestCode, (int)resultCode, data);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The bootstrapper runs (and fragments are registered) before the base restores any fragment.
            OnBootstrapperInitialize(savedInstanceState);
            base.OnCreate(savedInstanceState);

            // The layout is bound to the view model (e.g. the drawer's header).
            if (BindingContext == null)
                BindingContext = new MvxAndroidBindingContext(this, this, DataContext);
            SetContentView(((IMvxAndroidBindingContext)BindingContext).BindingInflate(LayoutId, null));
            // The toolbar has to be in place before the drawer's OnCreate below, which passes it
            // to its ActionBarDrawerToggle.
            if (ToolbarId.HasValue)
            {
                Toolbar = FindViewById<Toolbar>(ToolbarId.Value);
                SetSupportActionBar(Toolbar);
            }

            // A view model that is already set is kept. Otherwise it is loaded here and, through
            // the DataContext setter, pushed into the binding context created above.
            if (ViewModel == null)
                ViewModel = LoadViewModel(savedInstanceState);

            Drawer?.OnCreate(this, savedInstanceState);
        }

        protected override void OnDestroy()
        {
            // Bindings are cleared on every destroy, rotation included; a destroy for recreation
            // (IsFinishing false) leaves the view model undisposed.
            BindingContext?.ClearAllBindings();
            if (IsFinishing)
                ViewModel?.Dispose();
            base.OnDestroy();
        }

        protected override void OnPause()
        {
            base.OnPause();
            IsSuspended = true;
            Drawer?.OnPause();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            Drawer?.OnPostCreate(savedInstanceState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            Drawer?.OnRestoreInstanceState(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            IsSuspended = false;
            Drawer?.OnResume();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                // The view model writes into an MxpBundle, which is copied into a fresh Bundle
                // stored under ViewModelStateKey. With no view model nothing is written, so that
                // key is absent on recreation.
                var state = new MxpBundle();
                viewModel.SaveState(state);
                var bundle = new Bundle();
                state.SaveStateBundle(bundle);
                outState.PutBundle(ViewModelStateKey, bundle);
            }

            Drawer?.OnSaveInstanceState(outState);
            IsSuspended = true;
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// The view model cached for this start, else the one the navigation map names for the request in the
        /// Intent, loaded with the request's parameters and the state saved before recreation; null without a request.
        /// </summary>
        private IMxpViewModel LoadViewModel(Bundle savedInstanceState)
        {
            var cached = Mxp.IoC.Resolve<IMxpViewModelCache>().GetCachedViewModel(Intent?.Extras);
            if (cached != null)
                return cached;

            var request = Intent?.Extras != null ? Intent.GetNavigationRequest() : null;
            var mapping = request?.ResolveMapping();
            if (mapping == null)
                return null;

            Mxp.Logger.Debug("Mxp: " + GetType().Name + " loading " + mapping.ViewModel.Name);
            // Null on a first start; on recreation it holds the state written under
            // ViewModelStateKey.
            var savedState = savedInstanceState?.GetBundle(ViewModelStateKey).LoadStateBundle();
            // Parameters come from the request in the Intent, so a recreated activity reloads with
            // the parameters it started with.
            return Mxp.IoC.Resolve<IMxpViewModelLoader>().LoadViewModel(mapping.ViewModel, request.Context.Parameters, savedState);
        }
    }
}
