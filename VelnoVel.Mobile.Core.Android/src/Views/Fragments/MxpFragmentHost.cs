using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    /// <summary>
    /// The registry of the app's fragments. Registering a tag again (the activity registers on every create; a
    /// fragment shown on its own can be a wizard's step too) keeps the info already there, with the container it was
    /// first registered with (a wizard's pager places its steps itself), and updates its title.
    /// </summary>
    public class MxpFragmentHost : IMxpFragmentHost
    {
        public IList<IMxpFragmentInfo> Fragments { get; } = new List<IMxpFragmentInfo>();

        public IMxpFragmentInfo FindFragmentInfoByType(Type type) => Fragments.FirstOrDefault(f => f.FragmentType == type);

        public IMxpFragmentInfo FindFragmentInfoByTag(string tag) => Fragments.FirstOrDefault(f => f.Tag == tag);

        public IMxpFragmentInfo FindFragmentInfoById<T>(int layoutResId) where T : IMxpFragment =>
            Fragments.FirstOrDefault(f => f.LayoutResId == layoutResId && typeof(T).IsAssignableFrom(f.FragmentType));

        public IMxpFragmentInfo FindFragmentInfoByTag<T>(string tag) where T : IMxpFragment =>
            Fragments.FirstOrDefault(f => f.Tag == tag && typeof(T).IsAssignableFrom(f.FragmentType));

        public IEnumerable<IMxpFragmentInfo> FindSharedFragmentInfoList(string tag) => Fragments.Where(f => f.SharerTag == tag).ToList();

        public IEnumerable<IMxpFragmentInfo> FindChildFragmentInfoList(string tag) => Fragments.Where(f => f.ParentTag == tag).ToList();

        public IMxpFragmentInfo RegisterFragment<T, TViewModel>(int layoutResId, string tag, string title = null)
            where T : IMxpFragment, new()
            where TViewModel : IMxpViewModel
        {
            var fragmentInfo = FindFragmentInfoByTag(tag);
            if (fragmentInfo == null)
            {
                fragmentInfo = new MxpFragmentInfo(tag, layoutResId, typeof(T), typeof(TViewModel));
                Fragments.Add(fragmentInfo);
            }

            fragmentInfo.Title = title ?? fragmentInfo.Title;
            return fragmentInfo;
        }
    }
}
