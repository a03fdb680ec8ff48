// Stand-in for AndroidX.Fragment (Android host): FragmentPagerAdapter, pages that are fragments added to the
// pager's view (tag "android:switcher:<pager id>:<item id>"); only the current page is resumed when asked.
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace AndroidX.Fragment.App
{
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        private readonly FragmentManager _manager;
        private readonly int _behavior;
        private FragmentTransaction _transaction;
        private Fragment _primary;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint)
        {
        }

        protected FragmentPagerAdapter(FragmentManager fm, int behavior)
        {
            _manager = fm;
            _behavior = behavior;
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == View.NoId)
                throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            _transaction ??= _manager.BeginTransaction();
            var name = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _manager.FindFragmentByTag(name);
            if (fragment != null)
            {
                _transaction.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                _transaction.Add(container.Id, fragment, name);
            }

            if (fragment != _primary)
            {
                fragment.SetMenuVisibility(false);
                if (_behavior == BehaviorResumeOnlyCurrentFragment)
                    _manager.SetMaxState(fragment, Fragment.Started);
                else
                    fragment.UserVisibleHint = false;
            }

            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            _transaction ??= _manager.BeginTransaction();
            _transaction.Detach(fragment);
            if (fragment == _primary)
                _primary = null;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == _primary)
                return;
            if (_primary != null)
            {
                _primary.SetMenuVisibility(false);
                if (_behavior == BehaviorResumeOnlyCurrentFragment)
                    _manager.SetMaxState(_primary, Fragment.Started);
                else
                    _primary.UserVisibleHint = false;
            }

            if (fragment != null)
            {
                fragment.SetMenuVisibility(true);
                if (_behavior == BehaviorResumeOnlyCurrentFragment)
                    _manager.SetMaxState(fragment, Fragment.Resumed);
                else
                    fragment.UserVisibleHint = true;
            }

            _primary = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_transaction == null)
                return;
            var transaction = _transaction;
            _transaction = null;
            transaction.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}
