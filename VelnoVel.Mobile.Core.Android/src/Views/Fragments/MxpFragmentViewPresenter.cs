/*
 * Navigation requests go to registered fragment managers before the base view presenter gets them.
 * Managers are added and removed at runtime and kept in a list without duplicates. Close looks up
 * the first manager, in registration order, that hosts the request key, and lets it close the
 * fragment. Show tries ShowFragment first. Either request reaches the base presenter only when the
 * fragment path returns false.
 */
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Presenters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public partial class MxpFragmentViewPresenter : MxpViewPresenter, IMxpFragmentViewPresenter
    {
        public MxpFragmentViewPresenter()
        {
            FragmentManagers = new List<IMxpFragmentManager>();
        }

        public void AddFragmentManager(IMxpFragmentManager fragmentManager)
        {
            // A manager that is already in the list is not added again, so registering the same
            // manager twice leaves one entry.
            if (!FragmentManagers.Contains(fragmentManager))
                FragmentManagers.Add(fragmentManager);
        }

        public void RemoveFragmentManager(IMxpFragmentManager fragmentManager)
        {
            // Removes every copy, although AddFragmentManager already prevents duplicates.
            while (FragmentManagers.Remove(fragmentManager)) { }
        }

        private IList<IMxpFragmentManager> FragmentManagers { get; }

        public override bool Close(GoBackNavigationRequest request)
        {
            // Fragment hosts get the first chance. The base presenter handles the request only
            // when no registered manager hosts the key.
            if (CloseFragment(request))
                return true;

            return base.Close(request);
        }

        public override bool Show(NavigationRequest request)
        {
            // A true result ends the request here, so the base presenter never sees it.
            if (ShowFragment(request))
                return true;

            return base.Show(request);
        }

        protected virtual bool CloseFragment(GoBackNavigationRequest request)
        {
            var fragmentManager = FindFragmentManager(request.Key);
            if (fragmentManager != null)
            {
                Mxp.Logger.Debug("MxpFragmentViewPresenter: Navigating back " + request.ToString() + "...");
                fragmentManager.CloseFragment(request.Key);
                return true;
            }

            Mxp.Logger.Warn("Cannot find FragmentManager for closing " + request.ToString());
            // Returning false is what lets Close fall through to the base presenter.
            return false;
        }

        private IMxpFragmentManager FindFragmentManager(Type view)
        {
            // Managers are checked in registration order, and the first match wins when several
            // host the same view.
            return FragmentManagers.FirstOrDefault(h => h.HostsFragment(view));
        }

        private IMxpFragmentManager FindFragmentManager(string tag)
        {
            return FragmentManagers.FirstOrDefault(h => h.HostsFragment(tag));
        }
    }
}
