/*
 * Specializes the generic list lookup fragment for unit-of-measurement items and their lookup
 * context, adding no behaviour of its own.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Android.Runtime.Register("velnovel.mobile.workmanager.views.UnitOfMeasurementLookupFragment")]
    public class UnitOfMeasurementLookupFragment : ListLookupFragment<UnitOfMeasurementItemViewModel, UnitOfMeasurementLookupContext>
    {
        /// <summary>
        /// Android recreates fragments through this public parameterless constructor.
        /// </summary>
        public UnitOfMeasurementLookupFragment()
            : base()
        {
        }
    }
}
