/*
 * Pager adapter whose pages are registered IMxpFragmentInfo entries, where a page's position is
 * the entry's index in registration order. Pages are created on demand through the container,
 * using arguments taken from its current navigation request. InstantiateItem records the tag the
 * FragmentManager gave the fragment at each position, and DestroyItem forgets it. GetItem uses
 * that map to return the live fragment instead of building a new one.
 * BehaviorResumeOnlyCurrentFragment resumes only the selected page, so the visibility callbacks in
 * OnResume and OnPause follow page changes.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Java.Lang;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Navigation;
using System.Collections.Generic;
using System.Linq;
using Exception = System.Exception;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public class MxpFragmentPagerAdapter : FragmentPagerAdapter, IMxpFragmentPagerAdapter, IMxpIconPageAdapter
    {
        private readonly List<IMxpFragmentInfo> _fragmentInfo = new List<IMxpFragmentInfo>();
        private readonly Dictionary<int, string> _fragmentTags = new Dictionary<int, string>();

        public MxpFragmentPagerAdapter(IMxpFragmentContainer container, FragmentManager fragmentManager)
            : base(fragmentManager, BehaviorResumeOnlyCurrentFragment)
        { 
            Container = container;
            FragmentManager = fragmentManager;
        }

        public override int Count
        {
            get { return _fragmentInfo.Count; }
        }

        public IMxpFragmentInfo this[int position]
        {
            get { return _fragmentInfo[position]; }
        }

        public int GetIconResId(int index)
        {
            return this[index].IconResId;
        }

        private IMxpFragmentContainer Container { get; }

        private FragmentManager FragmentManager { get; }

        public int IndexOf(IMxpFragmentInfo fragmentInfo)
        {
            return _fragmentInfo.IndexOf(fragmentInfo);
        }

        public IMxpFragment FragmentAt(int position)
        {
            // For a position with no recorded tag, this builds a new fragment that the pager has
            // not added.
            return GetItem(position) as IMxpFragment;
        }

        public IMxpFragmentInfo FindFragmentInfoByType(System.Type type)
        {
            // Returns the first entry with that fragment type, or null if there is none.
            return _fragmentInfo.FirstOrDefault(f => f.FragmentType == type);
        }

        public virtual void RegisterFragment(IMxpFragmentInfo fragmentInfo)
        {
            // Duplicates are ignored. Entries can only be appended, so positions already handed
            // out stay stable.
            if (!_fragmentInfo.Contains(fragmentInfo))
                _fragmentInfo.Add(fragmentInfo);
        }

        public virtual void RegisterFragments(IEnumerable<IMxpFragmentInfo> fragmentInfo)
        {
            foreach (var f in fragmentInfo)
                RegisterFragment(f);
        }

        public override Fragment GetItem(int position)
        {
            Fragment fragment;
            // A recorded tag is looked up in the manager. FindFragmentByTag returns null if the
            // manager no longer holds that tag.
            if (_fragmentTags.ContainsKey(position))
                // Return existing fragment
                fragment = FragmentManager.FindFragmentByTag(_fragmentTags[position]);
            else
                // Create new fragment
                fragment = OnCreateFragment(position);
            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            var fi = _fragmentInfo[position];
            // A null or empty title yields no page title.
            return !string.IsNullOrEmpty(fi.Title) ? new String(fi.Title) : null;
        }

        public override Object InstantiateItem(ViewGroup container, int position)
        {
            // The base either reattaches the fragment the manager already holds or calls GetItem
            // to create one.
            var fragment = (Fragment)base.InstantiateItem(container, position);
            _fragmentTags[position] = fragment.Tag;
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Object @object)
        {
            // The tag is forgotten before the base detaches the fragment, so the next GetItem for
            // this position creates a new fragment.
            _fragmentTags.Remove(position);
            base.DestroyItem(container, position, @object);
        }

        protected virtual Fragment OnCreateFragment(int position)
        {
            // Arguments are null when there is no navigation request. Every page created while a
            // request is current receives that request's arguments.
            var arguments = Container.NavigationRequest?.ToArgumentsBundle();
            return (Fragment)Container.CreateFragment(_fragmentInfo[position].FragmentType, arguments);
        }
    }
}
