/*
 * Describes one registered fragment: its tag, layout, fragment and view model types, display data
 * and a cached view model. ShareViewModel and AsChildFragment each set their link once, after
 * checking it against the fragment host. FlushCachedViewModel disposes this entry's own cached
 * view model, then recursively flushes every child the host lists under this tag.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public sealed class MxpFragmentInfo : IMxpFragmentInfo
    {
        public MxpFragmentInfo(string tag, int layoutResId, Type fragmentType, Type viewModelType)
        {
            Tag = tag;
            LayoutResId = layoutResId;
            FragmentType = fragmentType;
            ViewModelType = viewModelType;
        }

        public Type FragmentType { get; }
        public int IconResId { get; set; }
        public int LayoutResId { get; set; }

        public string Tag { get; }

        public string SharerTag { get; private set; }

        public string ParentTag { get; private set; }

        public string Title { get; set; }

        public Type ViewModelType { get; private set; }

        public IMxpViewModel CachedViewModel { get; set; }

        public void FlushCachedViewModel()
        {
            // An entry that shares another entry's view model skips disposal, because that model
            // belongs to the owner. The reference is still cleared below.
            if (CachedViewModel != null && SharerTag == null)
            {
                Mxp.Logger.Debug("Mxp: Flushing " + ToString());
                CachedViewModel.Dispose();
            }

            // Children are flushed even when this entry has no cached view model.
            foreach (var fragmentInfo in Mxp.IoC.Resolve<IMxpFragmentHost>().FindChildFragmentInfoList(Tag))
                fragmentInfo.FlushCachedViewModel();

            CachedViewModel = null;
        }

        internal void ShareViewModel(string ownerTag)
        {
            Check.ArgumentNotNullOrEmptyString(ownerTag);

            // The first owner wins, and later calls are ignored even when they name a different
            // owner.
            if (SharerTag != null)
                return;

            // Sharing requires identical view model types, because one instance serves both
            // fragments.
            if (Mxp.IoC.Resolve<IMxpFragmentHost>().FindFragmentInfoByTag(ownerTag).ViewModelType != ViewModelType)
                throw new MxpException("Cannot share ViewModel with " + ownerTag + " as their ViewModels are not of the same type");

            SharerTag = ownerTag;
        }

        internal void AsChildFragment(string parentTag)
        {
            Check.ArgumentNotNullOrEmptyString(parentTag);

            // The first parent wins, and later calls are ignored.
            if (ParentTag != null)
                return;

            if (Mxp.IoC.Resolve<IMxpFragmentHost>().FindFragmentInfoByTag(parentTag) == null)
                throw new MxpException("Cannot find parent fragment with tag '" + parentTag + "'");

            ParentTag = parentTag;
        }

        public override string ToString()
        {
            // Falls back to the fragment type name when there is no tag.
            return Tag ?? FragmentType.Name;
        }
    }
}
