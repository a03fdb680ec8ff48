using System;
using System.Text;
using Android.OS;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    /// <summary>
    /// Shows and closes the registered fragments of one activity. A fragment shown over another goes on the back
    /// stack (named by its tag) unless the navigation says NoHistory; ClearTask empties the back stack and puts the fragment in place of the one showing, ClearTop
    /// unwinds it to an earlier showing of the same fragment, SingleTop goes back to it if it is there already.
    /// While alive it is one of the presenter's fragment managers.
    /// </summary>
    public class MxpFragmentManager : IMxpFragmentManager
    {
        private readonly MxpFragmentActivity _activity;

        public MxpFragmentManager(MxpFragmentActivity activity)
        {
            _activity = activity;
            Name = activity.GetType().Name;
            if (Mxp.IoC.TryResolve(out IMxpFragmentViewPresenter presenter))
                presenter.AddFragmentManager(this);
        }

        public string Name { get; }

        public IMxpFragmentHost FragmentHost => Mxp.IoC.Resolve<IMxpFragmentHost>();

        private FragmentManager SupportFragmentManager => _activity.SupportFragmentManager;

        public string FindFragmentShowingAt(int layoutResId)
        {
            return SupportFragmentManager.FindFragmentById(layoutResId)?.Tag;
        }

        public bool IsFragmentShowing(string tag, int layoutResId)
        {
            var fragment = SupportFragmentManager.FindFragmentByTag(tag);
            return fragment != null && fragment.IsAdded && !fragment.IsHidden
                   && (fragment is DialogFragment || SupportFragmentManager.FindFragmentById(layoutResId) == fragment);
        }

        public bool PopFragmentBackStack()
        {
            var count = SupportFragmentManager.BackStackEntryCount;
            if (count == 0)
                return false;

            var tag = SupportFragmentManager.GetBackStackEntryAt(count - 1).Name;
            SupportFragmentManager.PopBackStackImmediate();
            OnClosed(tag);
            return true;
        }

        public void LogFragmentBackStack()
        {
            var entries = new StringBuilder();
            for (var i = 0; i < SupportFragmentManager.BackStackEntryCount; i++)
                entries.Append(i == 0 ? string.Empty : ", ").Append(SupportFragmentManager.GetBackStackEntryAt(i).Name);
            Mxp.Logger.Debug("Mxp: " + Name + " BackStack=[" + entries + "]");
        }

        public void CloseFragment(string tag)
        {
            var fragment = SupportFragmentManager.FindFragmentByTag(tag);
            // A view registered under several tags (view and add) closes under any of them: the one of its type showing.
            if (fragment == null && FragmentHost.FindFragmentInfoByTag(tag) is { } info
                                 && SupportFragmentManager.FindFragmentById(info.LayoutResId) is { } shown && shown.GetType() == info.FragmentType)
                (fragment, tag) = (shown, shown.Tag);
            if (fragment == null)
                return;

            if (IsOnBackStack(tag))
                SupportFragmentManager.PopBackStackImmediate(tag, FragmentManager.PopBackStackInclusive);
            else if (fragment is DialogFragment dialog)
                dialog.Dismiss();
            else
                SupportFragmentManager.BeginTransaction().Remove(fragment).CommitNow();
            OnClosed(tag);
        }

        public void ShowFragment(NavigationRequest request, NavigationMapEntry mapEntry)
        {
            var fragmentInfo = FragmentHost.FindFragmentInfoByTag(mapEntry.PageName) ?? FragmentHost.FindFragmentInfoByType(mapEntry.View);
            if (fragmentInfo == null)
                throw new MxpException("No fragment registered for " + mapEntry.PageName);

            var flags = _activity.OnFragmentNavigating(fragmentInfo, request, mapEntry);
            // A navigation shows the view for the request's parameters, so a view model kept from an earlier showing
            // goes (one shared with another fragment belongs to that fragment).
            if (fragmentInfo.SharerTag == null)
                fragmentInfo.FlushCachedViewModel();
            ShowFragment(fragmentInfo.Tag, fragmentInfo.LayoutResId, request.ToArgumentsBundle(), null, flags);
        }

        public void ShowFragment(string tag, int layoutResId, Bundle arguments = null, FragmentTransaction ft = null, NavigationFlags flags = NavigationFlags.AddHistory)
        {
            var fragmentInfo = FragmentHost.FindFragmentInfoByTag(tag) ?? throw new MxpException("No fragment registered with tag " + tag);
            if (!flags.HasFlag(NavigationFlags.Force) && IsFragmentShowing(tag, layoutResId))
            {
                _activity.OnFragmentShowing(fragmentInfo);
                return;
            }

            if (flags.HasFlag(NavigationFlags.ClearTask))
                ClearBackStack();
            // SingleTop to the fragment at the bottom of the back stack (the first one shown): back to it.
            if (flags.HasFlag(NavigationFlags.SingleTop) && !IsOnBackStack(tag) && SupportFragmentManager.FindFragmentByTag(tag) != null)
            {
                ClearBackStack();
                _activity.OnFragmentShowing(fragmentInfo);
                return;
            }

            if (IsOnBackStack(tag))
            {
                if (flags.HasFlag(NavigationFlags.SingleTop))
                {
                    SupportFragmentManager.PopBackStackImmediate(tag, 0);
                    _activity.OnFragmentShowing(fragmentInfo);
                    return;
                }

                if (flags.HasFlag(NavigationFlags.ClearTop))
                    SupportFragmentManager.PopBackStackImmediate(tag, FragmentManager.PopBackStackInclusive);
            }

            var transaction = ft ?? SupportFragmentManager.BeginTransaction();
            _activity.OnFragmentCreateStarting(fragmentInfo, transaction);
            // A fragment the activity shows without arguments (its startup fragment) takes the activity's navigation request,
            // so a view model kept from an earlier activity goes.
            if (arguments == null)
                fragmentInfo.FlushCachedViewModel();
            var fragment = (Fragment)_activity.CreateFragment(fragmentInfo.FragmentType, arguments ?? _activity.Intent?.Extras);
            var addToBackStack = !flags.HasFlag(NavigationFlags.NoHistory) && !flags.HasFlag(NavigationFlags.ClearTask)
                                 && (fragment is DialogFragment || SupportFragmentManager.FindFragmentById(layoutResId) != null);
            if (addToBackStack)
                transaction.AddToBackStack(tag);
            _activity.OnFragmentCreateCompleting(fragmentInfo, transaction);
            transaction.RunOnCommit(() => _activity.OnFragmentShowing(fragmentInfo));

            if (fragment is DialogFragment dialog)
            {
                dialog.Show(transaction, tag);
                return;
            }

            transaction.Replace(layoutResId, fragment, tag);
            transaction.Commit();
        }

        public void Dispose()
        {
            if (Mxp.IoC.TryResolve(out IMxpFragmentViewPresenter presenter))
                presenter.RemoveFragmentManager(this);
        }

        private bool IsOnBackStack(string tag)
        {
            for (var i = 0; i < SupportFragmentManager.BackStackEntryCount; i++)
            {
                if (SupportFragmentManager.GetBackStackEntryAt(i).Name == tag)
                    return true;
            }

            return false;
        }

        private void ClearBackStack()
        {
            while (SupportFragmentManager.BackStackEntryCount > 0)
                PopFragmentBackStack();
        }

        private void OnClosed(string tag)
        {
            var fragmentInfo = tag == null ? null : FragmentHost.FindFragmentInfoByTag(tag);
            if (fragmentInfo == null)
                return;
            fragmentInfo.FlushCachedViewModel();
            _activity.OnFragmentClosed(fragmentInfo);
        }
    }
}
