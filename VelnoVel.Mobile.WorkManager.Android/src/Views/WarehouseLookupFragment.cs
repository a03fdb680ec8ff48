/*
 * Pairs the list lookup base with warehouse item view models and the warehouse lookup context;
 * nothing is overridden.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.WarehouseLookupFragment")]
    public class WarehouseLookupFragment : ListLookupFragment<WarehousesItemViewModel, WarehouseLookupContext>
    {
        public WarehouseLookupFragment()
            : base()
        {
        }
    }
}
