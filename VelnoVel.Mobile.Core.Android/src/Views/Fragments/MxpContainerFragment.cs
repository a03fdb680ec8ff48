/*
 * Makes a fragment that hosts child fragments and acts as their IMxpFragmentContainer. It forwards
 * presentation hints down the visible child tree. It also hands its view model to fragments
 * registered as sharing it, and exposes create and navigation hooks that do nothing by default.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public abstract class MxpContainerFragment : MxpFragment, IMxpFragmentContainer
    {
        protected MxpContainerFragment()
        {
        }

        protected MxpContainerFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
        /// <summary>
        /// The request is read from this fragment's own arguments each time the property is
        /// accessed.
        /// </summary>
        public NavigationRequest NavigationRequest { get => this.GetNavigationRequest(); }
        public IMxpFragment CreateFragment(Type fragmentType, Bundle arguments)
        {
            // The cast throws if fragmentType does not implement IMxpFragment.
            return (IMxpFragment)Activity.NewFragment(fragmentType, arguments);
        }

        /// <summary>
        /// Hidden containers ignore the hint entirely, including for their children. A visible one
        /// handles the hint itself only when it owns the hint's view model, then passes it to each
        /// visible child. Nested containers repeat the same walk.
        /// </summary>
        public override void ChangePresentation(IMxpPresentationHint hint)
        {
            if (!IsVisible)
                return;

            if (this.OwnsDataContext(hint.ViewModel))
            {
                OnChangePresentation(hint);
            }

            foreach (var child in ChildFragmentManager.Fragments)
            {
                if (child == null || !child.IsVisible)
                    continue;
                if (child is IMxpFragmentContainer container)
                    container.ChangePresentation(hint);
                else if (child is IMxpFragment mxpFragment)
                    mxpFragment.ChangePresentation(hint);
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

        /// <summary>
        /// By default the request's flags are used unchanged; overrides can alter how the
        /// navigation is applied.
        /// </summary>
        public virtual NavigationFlags OnFragmentNavigating(IMxpFragmentInfo fragmentInfo, NavigationRequest request, NavigationMapEntry mapEntry)
        {
            return request.Flags;
        }

        public virtual void OnFragmentShowing(IMxpFragmentInfo fragmentInfo)
        {
        }

        protected IMxpFragmentHost FragmentHost => Mxp.IoC.Resolve<IMxpFragmentHost>();

        /// <summary>
        /// Writing this container's view model into the CachedViewModel of every sharing fragment
        /// means their later LoadDataContext reuses this instance instead of loading a separate
        /// one.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel != null)
            {
                var fragments = FragmentHost.FindSharedFragmentInfoList(ViewModelTag);
                foreach (var fragment in fragments)
                {
                    Mxp.Logger.Debug("Mxp: " + ViewModelTag + " Sharing ViewModel with " + fragment.Tag);
                    fragment.CachedViewModel = ViewModel;
                }
            }
        }

        /// <summary>
        /// Child fragments are disposed before this fragment's own view and base disposal, and only
        /// on the managed disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var child in ChildFragmentManager.Fragments)
                {
                    child?.Dispose();
                }

                this.OnViewDispose();
            }

            base.Dispose(disposing);
        }
    }

    public abstract class MxpContainerFragment<T> : MxpContainerFragment where T : class, IMxpViewModel
    {
        protected MxpContainerFragment()
        {
        }

        protected MxpContainerFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Returns null rather than throwing when the current view model is not a T.
        /// </summary>
        public new T ViewModel
        {
            get => base.ViewModel as T;
            set => base.ViewModel = value;
        }
    }
}
