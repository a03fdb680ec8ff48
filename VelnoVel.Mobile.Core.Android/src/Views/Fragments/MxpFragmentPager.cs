/*
 * Connects a ViewPager to an adapter of registered fragment infos and tells the container which
 * page is showing. OnCreate has to run first. It attaches the adapter and makes this object the
 * page-change listener: through the page indicator when there is one, and on the ViewPager
 * otherwise. After that, OnPageSelected and OnResume report the current page's info to the
 * container through OnFragmentShowing.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using AndroidX.ViewPager.Widget;
using VelnoVel.Mobile.Core.Controls;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    /// <summary>
    /// Pages through the registered fragments of a container fragment: the adapter makes the pages, and each page
    /// that becomes current is reported to the container as showing. The page indicator, if any, follows the pager.
    /// </summary>
    public class MxpFragmentPager : Java.Lang.Object, IMxpFragmentPager
    {
        /// <summary>
        /// Must also be a PagerAdapter, because OnCreate and both registration methods cast it; any
        /// other implementation throws InvalidCastException there.
        /// </summary>
        private readonly IMxpFragmentPagerAdapter _adapter;
        private readonly IMxpPageIndicator _pageIndicator;
        private readonly MxpContainerFragment _container;

        public MxpFragmentPager(ViewPager viewPager, IMxpFragmentPagerAdapter adapter, IMxpPageIndicator pageIndicator, MxpContainerFragment container)
        {
            ViewPager = viewPager;
            _adapter = adapter;
            _pageIndicator = pageIndicator;
            _container = container;
        }

        public ViewPager ViewPager { get; }

        public int CurrentItem => ViewPager.CurrentItem;

        public IMxpFragmentInfo this[int position] => _adapter[position];

        /// <summary>
        /// Null while no page is registered; otherwise, for example on the third page,
        /// FragmentAt(2).
        /// </summary>
        public IMxpFragment CurrentFragment => _adapter.Count > 0 ? _adapter.FragmentAt(CurrentItem) : null;

        public static IMxpFragmentPager CreatePager(MxpContainerFragment container, ViewPager viewPager, IMxpPageIndicator pageIndicator)
        {
            // The adapter uses the container's ChildFragmentManager, so the pages are child
            // fragments of the container.
            return new MxpFragmentPager(viewPager, new MxpFragmentPagerAdapter(container, container.ChildFragmentManager), pageIndicator, container);
        }

        public IMxpFragmentInfo FindFragmentInfoByType(Type type) => _adapter.FindFragmentInfoByType(type);

        public int IndexOf(IMxpFragmentInfo fragmentInfo) => _adapter.IndexOf(fragmentInfo);

        public void OnCreate(Bundle savedInstanceState)
        {
            ViewPager.Adapter = (PagerAdapter)_adapter;
            if (_pageIndicator != null)
            {
                _pageIndicator.SetViewPager(ViewPager);
                _pageIndicator.SetOnPageChangeListener(this);
            }
            else
            {
                ViewPager.AddOnPageChangeListener(this);
            }
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
            // OnPageSelected fires only when the selection changes, so a resume reports the page
            // that is already current; with no pages there is nothing to report.
            if (_adapter.Count > 0)
                _container.OnFragmentShowing(_adapter[CurrentItem]);
        }

        public void RegisterFragment(IMxpFragmentInfo fragmentInfo)
        {
            // The ViewPager throws if its adapter's count changes without this notice, so each
            // registration ends with it.
            _adapter.RegisterFragment(fragmentInfo);
            ((PagerAdapter)_adapter).NotifyDataSetChanged();
        }

        public void RegisterFragments(IEnumerable<IMxpFragmentInfo> fragmentInfo)
        {
            _adapter.RegisterFragments(fragmentInfo);
            ((PagerAdapter)_adapter).NotifyDataSetChanged();
        }

        public void SelectFragment(int position)
        {
            if (_pageIndicator != null)
                _pageIndicator.CurrentItem = position;
            else
                ViewPager.CurrentItem = position;
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            _container.OnFragmentShowing(_adapter[position]);
        }
    }
}
