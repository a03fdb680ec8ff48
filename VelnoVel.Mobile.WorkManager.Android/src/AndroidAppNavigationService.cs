/*
 * Handles Android navigation to the contact screens: each of the three public overrides maps to
 * its own navigation key and calls one shared helper. The helper writes the work order into an
 * MxpBundle under "WorkOrder" and sends a navigation request with that bundle as context and the
 * ClearTop flag.
 */
using System;
using VelnoVel.Mobile.Core.Messages;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Threading;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using Xamarin.Essentials;

namespace VelnoVel.Mobile.WorkManager
{
    public class AndroidAppNavigationService : AppNavigationService
    {
        public AndroidAppNavigationService(IOfflineStore offlineStore, IAsyncDelayer delayer) : base(offlineStore, delayer)
        {
        }

        public override void ShowContactDetails(WorkOrder workOrder)
        {
            ShowContactDetails(workOrder, "ContactDetails");
        }
        public override void ShowContact1Details(WorkOrder workOrder)
        {
            ShowContactDetails(workOrder, "Contacts1");
        }

        public override void ShowContact2Details(WorkOrder workOrder)
        {
            ShowContactDetails(workOrder, "Contacts2");
        }

        /// <summary>
        /// navKey alone selects the destination; every contact screen gets the same bundle layout,
        /// so another contact screen needs only a new key.
        /// </summary>
        private void ShowContactDetails(WorkOrder workOrder, string navKey)
        {
            var bundle = new MxpBundle();
            bundle.Write("WorkOrder", workOrder);

            AppNavigationService.Navigate(new NavigationRequest(navKey, new NavigationContext(bundle))
            {
                Flags = NavigationFlags.ClearTop
            });

        }
    }
}
