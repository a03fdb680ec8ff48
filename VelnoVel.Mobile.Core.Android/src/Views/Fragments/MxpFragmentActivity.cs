/*
 * Makes an activity that hosts fragments through an MxpFragmentManager created in OnCreate and
 * disposed in OnDestroy. Subclasses register their fragments in OnRegisterFragments, which runs
 * after bootstrapper initialisation. They then show fragments by tag and layout id through the
 * manager. The activity broadcasts presentation hints to visible fragments and follows the back
 * stack to toggle the drawer indicator. Back and Up first try to pop the fragment back stack.
 */
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using System;
using Android.Runtime;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public abstract class MxpFragmentActivity : MxpActivity, IMxpFragmentContainer, FragmentManager.IOnBackStackChangedListener
    {
        protected MxpFragmentActivity(int layoutId) : base(layoutId)
        {
        }

        protected MxpFragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The navigation request is read from the activity's Intent rather than from fragment
        /// arguments.
        /// </summary>
        public NavigationRequest NavigationRequest { get => Intent.GetNavigationRequest(); }

        public IMxpFragment CreateFragment(Type fragmentType, Bundle arguments)
        {
            return (IMxpFragment)this.NewFragment(fragmentType, arguments);
        }

        /// <summary>
        /// Sealed so subclasses customise through OnChangePresentation only. Any exception from
        /// this activity or its fragment tree is caught and logged at debug level, so a failing
        /// hint never propagates to the caller.
        /// </summary>
        public sealed override void ChangePresentation(IMxpPresentationHint hint)
        {
            try
            {
                if (this.OwnsDataContext(hint.ViewModel))
                {
                    OnChangePresentation(hint);
                }

                foreach (var child in SupportFragmentManager.Fragments)
                {
                    if (child == null || !child.IsVisible)
                        continue;
                    if (child is IMxpFragmentContainer container)
                        container.ChangePresentation(hint);
                    else if (child is IMxpFragment mxpFragment)
                        mxpFragment.ChangePresentation(hint);
                }
            }
            catch (Exception ex)
            {
                Mxp.Logger.Debug("Mxp: Swallowed exception during " + nameof(ChangePresentation) + ": " + ex.Message);
            }
        }

        public virtual void OnFragmentClosed(IMxpFragmentInfo fragmentInfo)
        {
        }

        public virtual void OnFragmentCreateCompleting(IMxpFragmentInfo fragmentInfo, FragmentTransaction ft)
        {
        }

        public virtual void OnFragmentCreateStarting(IMxpFragmentInfo fragmentInfo, FragmentTransaction ft)
        {
        }

        public virtual NavigationFlags OnFragmentNavigating(IMxpFragmentInfo fragmentInfo, NavigationRequest request, NavigationMapEntry mapEntry)
        {
            return request.Flags;
        }

        public virtual void OnFragmentShowing(IMxpFragmentInfo fragmentInfo)
        {
        }

        /// <summary>
        /// With stack depth 0 the drawer indicator shows; with depth 1 or more it is turned off,
        /// presumably in favour of the Up arrow. The options menu is rebuilt either way.
        /// </summary>
        public virtual void OnBackStackChanged()
        {
            int stackDepth = SupportFragmentManager.BackStackEntryCount;
            if (Drawer != null)
            {
                Drawer.IsDrawerIndicatorEnabled = (stackDepth < 1);
            }

            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Runs during bootstrapper initialisation with the saved-instance bundle, which may be
        /// null on a fresh start.
        /// </summary>
        protected abstract void OnRegisterFragments(Bundle bundle);

        protected IMxpFragmentManager FragmentHelper { get; private set; }

        protected IMxpFragmentHost FragmentHost => Mxp.IoC.Resolve<IMxpFragmentHost>();

        protected IMxpFragmentViewPresenter ViewPresenter => Mxp.IoC.Resolve<IMxpFragmentViewPresenter>();

        /// <summary>
        /// The activity's default back handling runs only when the fragment manager had nothing to
        /// pop. The soft keyboard is hidden in both cases.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!FragmentHelper.PopFragmentBackStack())
            {
                base.OnBackPressed();
            }

            this.HideSoftKeyboard();
        }

        protected override void OnBootstrapperInitialize(Bundle savedInstanceState)
        {
            // The base initialisation runs first so fragment registration can rely on it.
            base.OnBootstrapperInitialize(savedInstanceState);
            OnRegisterFragments(savedInstanceState);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // FragmentHelper is null until this point, so the back, Up and show helpers must not
            // run before OnCreate.
            FragmentHelper = new MxpFragmentManager(this);
        }

        protected override void OnDestroy()
        {
            FragmentHelper.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Mirrors OnBackPressed for the toolbar Up button: the default Up action runs only if no
        /// fragment was popped.
        /// </summary>
        protected override void OnNavigateUpOptionItemSelected()
        {
            if (!FragmentHelper.PopFragmentBackStack())
            {
                base.OnNavigateUpOptionItemSelected();
            }

            this.HideSoftKeyboard();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Registering in OnResume and removing in OnPause limits back-stack callbacks to when
            // the activity is in the foreground.
            SupportFragmentManager.RemoveOnBackStackChangedListener(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SupportFragmentManager.AddOnBackStackChangedListener(this);
        }

        /// <summary>
        /// Returns null when no fragment is showing in that layout or its tag is not registered
        /// with the host.
        /// </summary>
        protected IMxpFragmentInfo FindFragmentShowingAt(int layoutId)
        {
            var tag = FragmentHelper.FindFragmentShowingAt(layoutId);
            return tag != null ? FragmentHost.FindFragmentInfoByTag(tag) : null;
        }

        protected bool IsFragmentShowing(IMxpFragmentInfo fragmentInfo)
        {
            return FragmentHelper.IsFragmentShowing(fragmentInfo.Tag, fragmentInfo.LayoutResId);
        }

        /// <summary>
        /// Registration is delegated to the shared host resolved from IoC, not kept on this
        /// activity.
        /// </summary>
        protected IMxpFragmentInfo RegisterFragment<T, TViewModel>(int layoutResId, string tag, string title = null)
            where T : IMxpFragment, new()
            where TViewModel : IMxpViewModel
        {
            return FragmentHost.RegisterFragment<T, TViewModel>(layoutResId, tag, title);
        }

        /// <summary>
        /// Flags default to AddHistory, so the change can be undone with back unless the caller
        /// says otherwise.
        /// </summary>
        protected void ShowFragment(IMxpFragmentInfo fragmentInfo, Bundle arguments = null,
            FragmentTransaction ft = null, NavigationFlags flags = NavigationFlags.AddHistory)
        {
            FragmentHelper.ShowFragment(fragmentInfo.Tag, fragmentInfo.LayoutResId, arguments, ft, flags);
        }

        protected void ShowFragment(string tag, int layoutResId, Bundle arguments = null,
            FragmentTransaction ft = null, NavigationFlags flags = NavigationFlags.AddHistory)
        {
            FragmentHelper.ShowFragment(tag, layoutResId, arguments, ft, flags);
        }
    }

    public abstract class MxpFragmentActivity<T> : MxpFragmentActivity where T : class, IMxpViewModel
    {
        protected MxpFragmentActivity(int layoutId) : base(layoutId)
        {
        }

        protected MxpFragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new T ViewModel
        {
            get => base.ViewModel as T;
            set => base.ViewModel = value;
        }
    }
}
