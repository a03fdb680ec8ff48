/*
 * Gives fragments, activities and preference screens shared helpers for view-model lifecycle,
 * fragment creation and saved state. LoadDataContext is the read side and SaveDataContext the
 * write side. SaveDataContext stores a view model's state under the fragment's ViewModelTag.
 * GetSavedStateBundle later reads it back by the registered tag or page name. Loaded view models
 * go into the fragment info's CachedViewModel, which MxpContainerFragment also fills for fragments
 * sharing its view model. Host and manager lookups are resolved from Mxp.IoC, and the manager
 * helpers cast to the concrete MxpFragmentManager.
 */
using System;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public static class FragmentExtensions
    {
        public static void OnBootstrapperInitialize(this Fragment fragment)
        {
            // The null-conditional means a fragment with no attached activity passes a null
            // context to the loader.
            MxpBootstrapperLoader.InitialiseUI(fragment.Activity?.ApplicationContext);
        }

        /// <summary>
        /// Looks up saved state by the map entry's PageName, while the overload below uses the
        /// fragment info's Tag; both read the same per-tag slot that SaveDataContext writes.
        /// </summary>
        public static IMxpBundle GetSavedStateBundle(this NavigationMapEntry mapping, Bundle savedState)
        {
            return GetFragmentSavedStateBundle(mapping.PageName, savedState);
        }

        public static IMxpBundle GetSavedStateBundle(this IMxpFragmentInfo fragmentInfo, Bundle savedState)
        {
            return GetFragmentSavedStateBundle(fragmentInfo.Tag, savedState);
        }

        public static bool HostsFragment(this IMxpFragmentManager fragmentManager, string tag)
        {
            // The cast means these helpers only work with an MxpFragmentManager; any other
            // IMxpFragmentManager implementation throws InvalidCastException.
            var mgr = (MxpFragmentManager)fragmentManager;
            return mgr.FragmentHost.FindFragmentInfoByTag(tag) != null;
        }

        public static bool HostsFragment(this IMxpFragmentManager fragmentManager, Type view)
        {
            var mgr = (MxpFragmentManager)fragmentManager;
            return mgr.FragmentHost.FindFragmentInfoByType(view) != null;
        }

        public static T NewFragment<T>(this FragmentActivity activity, Bundle bundle) where T : Fragment
        {
            return (T)NewFragment(activity, typeof(T), bundle);
        }

        public static Fragment NewFragment(this FragmentActivity activity, Type fragmentType, Bundle arguments)
        {
            // Creating the fragment through the FragmentFactory with its Java class name and the
            // activity's class loader builds it the same way Android does when restoring
            // fragments. The arguments are set before the fragment is added anywhere.
            var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate(activity.ClassLoader, fragmentType.JavaClassName());
            fragment.Arguments = arguments;
            return fragment;
        }

        public static T NewFragment<T>(this AppCompatActivity activity, Bundle bundle) where T : Fragment
        {
            return (T)NewFragment(activity, typeof(T), bundle);
        }

        public static Fragment NewFragment(this AppCompatActivity activity, Type fragmentType, Bundle arguments)
        {
            var fragment = activity.SupportFragmentManager.FragmentFactory.Instantiate(activity.ClassLoader, fragmentType.JavaClassName());
            fragment.Arguments = arguments;
            return fragment;
        }

        /// <summary>
        /// Resolves the view model in three steps: keep the one already on the fragment, else reuse
        /// the fragment info's cached one, else load a new one from navigation parameters and saved
        /// state. The first two cases only resubscribe events, which SaveDataContext unsubscribes.
        /// </summary>
        public static void LoadDataContext(this IMxpFragment fragment, Bundle savedInstanceState)
        {
            Mxp.Logger.Info("Mxp: " + fragment.ViewModelTag + " LoadDataContext");

            if (fragment.ViewModel != null)
            {
                Mxp.Logger.Debug("Mxp: " + fragment.ViewModelTag + " ViewModel already set");
                fragment.ViewModel.SubscribeEvents();
            }
            else
            {
                var fragmentInfo = Mxp.IoC.Resolve<IMxpFragmentHost>().FindFragmentInfoByTag(fragment.ViewModelTag);
                var viewModel = fragmentInfo.CachedViewModel;
                if (viewModel != null)
                {
                    Mxp.Logger.Debug("Mxp: " + fragment.ViewModelTag + " ViewModel restored from cache");
                    viewModel.SubscribeEvents();
                }
                else
                {
                    Mxp.Logger.Debug("Mxp: " + fragment.ViewModelTag +
                                     " ViewModel not cached. Loading new instance...");

                    // Navigation parameters come from the fragment's Arguments; when there is no
                    // request, parameters stay null and the loader gets only saved state.
                    var request = ((Fragment)fragment).GetNavigationRequest();
                    if (request != null)
                        Mxp.Logger.Debug("Mxp: " + fragment.ViewModelTag + " got parameters from Fragment.Arguments");

                    var parameters = request?.Context.Parameters;
                    // Saved state is looked up by the registered fragment Tag, so it is found only
                    // if that tag equals the ViewModelTag used as the key in SaveDataContext.
                    var savedState = fragmentInfo.GetSavedStateBundle(savedInstanceState);
                    viewModel = Mxp.IoC.Resolve<IMxpViewModelLoader>().LoadViewModel(fragmentInfo.ViewModelType,
                        parameters, savedState);
                }

                // Caching both restored and newly loaded view models lets a later LoadDataContext
                // for the same tag take the cached branch instead of loading again.
                fragmentInfo.CachedViewModel = viewModel;
                fragment.ViewModel = viewModel;
            }
        }

        /// <summary>
        /// Does nothing when no view model is set. Otherwise it nests the view model's state as a
        /// child Bundle keyed by ViewModelTag, then unsubscribes events until LoadDataContext
        /// resubscribes them.
        /// </summary>
        public static void SaveDataContext(this IMxpFragment fragment, Bundle outState)
        {
            var viewModel = fragment.ViewModel;
            if (viewModel != null)
            {
                Mxp.Logger.Info("Mxp: " + fragment.ViewModelTag + " SaveDataContext");

                var savedState = new MxpBundle();
                viewModel.SaveState(savedState);

                var bundle = new Bundle();
                savedState.SaveStateBundle(bundle);
                outState.PutBundle(fragment.ViewModelTag, bundle);
                viewModel.UnsubscribeEvents();
            }
        }

        /// <summary>
        /// A key with no matching preference is ignored rather than raising an error.
        /// </summary>
        public static void SetPreferenceEnabled(this PreferenceFragmentCompat fragment, string prefKey, bool isEnabled)
        {
            var pref = fragment.FindPreference(prefKey);
            if (pref != null)
            {
                pref.Enabled = isEnabled;
            }
        }

        public static void ShowFragment(this IMxpFragmentManager fragmentManager, NavigationRequest request,
            NavigationMapEntry mapEntry)
        {
            ((MxpFragmentManager)fragmentManager).ShowFragment(request, mapEntry);
        }

        /// <summary>
        /// Leaves the existing summary untouched when summary is null or empty, so callers can
        /// change only the title.
        /// </summary>
        public static void TranslatePreference(this PreferenceFragmentCompat fragment, string prefKey, string title,
            string summary = "")
        {
            var pref = fragment.FindPreference(prefKey);
            if (pref != null)
            {
                pref.Title = title;

                if (!string.IsNullOrEmpty(summary))
                    pref.Summary = summary;
            }
        }

        /// <summary>
        /// Registers fragments with the pager in the order of the tags array; unknown tags are
        /// logged and skipped. It returns the same pager so calls can be chained.
        /// </summary>
        public static IMxpFragmentPager WithFragments(this IMxpFragmentPager pager, string[] tags)
        {
            var host = Mxp.IoC.Resolve<IMxpFragmentHost>();
            foreach (var tag in tags)
            {
                var info = host.FindFragmentInfoByTag(tag);
                if (info != null)
                    pager.RegisterFragment(info);
                else
                    Mxp.Logger.Warn("Mxp: Could not find fragment " + tag + " to register with Pager");
            }

            return pager;
        }

        /// <summary>
        /// Returns null when savedState is null, when it has no bundle under the tag, or when that
        /// bundle is empty; only a non-empty bundle is converted.
        /// </summary>
        private static IMxpBundle GetFragmentSavedStateBundle(string tag, Bundle savedState)
        {
            IMxpBundle fragmentState = null;
            var bundle = savedState?.GetBundle(tag);
            if (bundle != null && !bundle.IsEmpty)
            {
                fragmentState = bundle.LoadStateBundle();
            }

            return fragmentState;
        }
    }
}
