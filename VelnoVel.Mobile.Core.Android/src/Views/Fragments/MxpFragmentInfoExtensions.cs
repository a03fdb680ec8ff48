/*
 * Adds fluent helpers for setting up registered fragment infos, such as parent-child links and
 * view-model sharing, by casting to the concrete MxpFragmentInfo.
 */
using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public static class MxpFragmentInfoExtensions
    {
        public static IMxpFragmentInfo SharingViewModelWith(this IMxpFragmentInfo fragmentInfo, string sharerTag)
        {
            ((MxpFragmentInfo)fragmentInfo).ShareViewModel(sharerTag);
            return fragmentInfo;
        }

        public static IMxpFragmentInfo AsChildFragmentOf(this IMxpFragmentInfo fragmentInfo, string parentTag)
        {
            ((MxpFragmentInfo)fragmentInfo).AsChildFragment(parentTag);
            return fragmentInfo;
        }

        /// <summary>
        /// Marks childInfo as a child of parentInfo and, on request, as sharing its view model. It
        /// returns the parent, so several children can be chained onto one parent.
        /// </summary>
        public static IMxpFragmentInfo WithChildFragment(this IMxpFragmentInfo parentInfo, IMxpFragmentInfo childInfo, bool shareViewModel = false)
        {
            childInfo.AsChildFragmentOf(parentInfo.Tag);
            if(shareViewModel)
                childInfo.SharingViewModelWith(parentInfo.Tag);

            return parentInfo;
        }
    }
}
