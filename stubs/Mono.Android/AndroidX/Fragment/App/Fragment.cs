// Stand-in for AndroidX.Fragment (Android host): Fragment. Its FragmentManager moves it through the lifecycle
// (attach/create, view, activity created, start, resume and back down).
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public partial class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ViewCreated = 2;
        internal const int ActivityCreated = 3;
        internal const int Started = 4;
        internal const int Resumed = 5;

        private FragmentManager _childManager;
        private bool _hasMenu;
        private bool _called;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal int State { get; set; }

        /// <summary>The highest state the fragment may reach (a pager caps the pages that are not current at Started).</summary>
        internal int MaxState { get; set; } = Resumed;

        internal FragmentManager Manager { get; set; }

        internal int ContainerId { get; set; }

        internal bool Added { get; set; }

        internal bool FromLayout { get; set; }

        internal Bundle SavedState { get; set; }

        /// <summary>The state of the views, kept while the view is gone (back stack) and given back to the next view.</summary>
        internal System.Collections.Generic.Dictionary<int, Android.OS.IParcelable> SavedViewState { get; set; }

        public Bundle Arguments { get; set; }

        public string Tag { get; internal set; }

        public int Id => ContainerId;

        public View View { get; internal set; }

        public FragmentActivity Activity => Manager?.HostActivity;

        public Context Context => Manager?.HostActivity;

        public Fragment ParentFragment => Manager?.Parent;

        public FragmentManager ParentFragmentManager =>
            Manager ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");

        public FragmentManager FragmentManager => Manager;

        public FragmentManager ChildFragmentManager => _childManager ??= new FragmentManager(this);

        internal FragmentManager ChildManagerOrNull => _childManager;

        public Resources Resources => RequireContext().Resources;

        public LayoutInflater LayoutInflater => OnGetLayoutInflater(null);

        public bool IsAdded => Manager != null && Added;

        public bool IsDetached { get; internal set; }

        public bool IsHidden { get; internal set; }

        public bool IsRemoving { get; internal set; }

        public bool IsInLayout => FromLayout;

        public bool IsResumed => State >= Resumed;

        /// <summary>
        /// Always false here; in AndroidX it reports whether the fragment's manager has saved its
        /// state, after which commits throw.
        /// </summary>
        public bool IsStateSaved => false;

        /// <summary>Added, not hidden, with a view that is attached to the window and visible.</summary>
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;

        public bool HasOptionsMenu
        {
            get => _hasMenu;
            set
            {
                if (_hasMenu == value)
                    return;
                _hasMenu = value;
                if (IsAdded && !IsHidden)
                    Activity?.InvalidateOptionsMenu();
            }
        }

        public bool MenuVisibility { get; private set; } = true;

        /// <summary>
        /// Only stored: nothing here keeps the fragment instance across activity recreation, as
        /// AndroidX does for retained fragments.
        /// </summary>
        public bool RetainInstance { get; set; }

        public bool UserVisibleHint { get; set; } = true;

        public Fragment TargetFragment { get; private set; }

        public int TargetRequestCode { get; private set; }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public void SetMenuVisibility(bool menuVisible)
        {
            if (MenuVisibility == menuVisible)
                return;
            MenuVisibility = menuVisible;
            if (_hasMenu && IsAdded && !IsHidden)
                Activity?.InvalidateOptionsMenu();
        }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            // Nothing is checked here; AndroidX throws for a target in another fragment manager or
            // for one that would make a target cycle.
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");

        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " did not return a View from onCreateView() or this was called before onCreateView().");

        public Bundle RequireArguments() => Arguments ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " does not have any arguments.");

        public string GetString(int resId) => Resources.GetString(resId);

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityFromFragment(this, intent, requestCode);

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // No permission prompt: all permissions are granted or denied together from
            // HostDevice.GrantPermissions, and the result is posted to the main looper, while
            // AndroidX asks the host activity and the system.
            var results = Array.ConvertAll(permissions, p => Android.App.HostDevice.GrantPermissions ? Permission.Granted : Permission.Denied);
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>The inflater handed to OnCreateView: &lt;fragment&gt; tags in it go to the child fragment manager.</summary>
        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            var inflater = RequireActivity().LayoutInflater.CloneInContext(RequireContext());
            inflater.FragmentHost = ChildFragmentManager;
            return inflater;
        }

        public virtual void OnAttach(Context context) => _called = true;

        public virtual void OnCreate(Bundle savedInstanceState) => _called = true;

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState) => _called = true;

        public virtual void OnViewStateRestored(Bundle savedInstanceState) => _called = true;

        public virtual void OnStart() => _called = true;

        public virtual void OnResume() => _called = true;

        public virtual void OnPause() => _called = true;

        public virtual void OnStop() => _called = true;

        public virtual void OnDestroyView() => _called = true;

        public virtual void OnDestroy() => _called = true;

        public virtual void OnDetach() => _called = true;

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig) => _called = true;

        public virtual void OnLowMemory() => _called = true;

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnDestroyOptionsMenu()
        {
        }

        public override string ToString() => GetType().Name + "{" + (Tag != null ? "tag=" + Tag : string.Empty) + (ContainerId != 0 ? " id=0x" + ContainerId.ToString("x") : string.Empty) + "}";

        internal void Call(Action callback, string name)
        {
            _called = false;
            callback();
            if (!_called)
                throw new Android.App.SuperNotCalledException("Fragment " + this + " did not call through to super." + name + "()");
        }

        internal void CallNoCheck(Action callback) => callback();

        /// <summary>Creates the view: a dialog fragment makes its dialog first (see DialogFragment).</summary>
        internal virtual View PerformCreateView(ViewGroup container, Bundle savedState) =>
            OnCreateView(OnGetLayoutInflater(savedState), container, savedState);

        internal virtual void PerformActivityCreated(Bundle savedState)
        {
            Call(() => OnActivityCreated(savedState), "onActivityCreated");
            if (SavedViewState != null)
                View?.RestoreHierarchyState(SavedViewState);
            SavedViewState = null;
            Call(() => OnViewStateRestored(savedState), "onViewStateRestored");
        }

        internal virtual void PerformStart() => Call(OnStart, "onStart");

        internal virtual void PerformStop() => Call(OnStop, "onStop");

        internal virtual void PerformDestroyView() => Call(OnDestroyView, "onDestroyView");
    }
}
