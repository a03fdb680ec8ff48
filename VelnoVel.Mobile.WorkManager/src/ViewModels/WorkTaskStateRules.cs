/*
 * Holds bindable enable and visibility flags for the fields of a work task: completed-on date,
 * completed-on meter reading, inspection passed, is-complete and monitoring point reading value.
 * All eight start true, so every field is editable and shown until a caller turns it off through
 * the SetProperty-backed setters. Five flags control editing; visibility flags exist only for the
 * meter reading, inspection passed and reading value fields.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkTaskStateRules : BindableObject
    {
        private bool _enableCompletedOn;
        private bool _enableCompletedOnMeterReading;
        private bool _enableInspectionPassed;
        private bool _enableIsComplete;
        private bool _enableMonitoringPointReadingValue;
        private bool _visibleCompletedOnMeterReading;
        private bool _visibleInspectionPassed;
        private bool _visibleMonitoringPointReadingValue;

        /// <summary>
        /// The fields are written directly, which bypasses SetProperty, so no change is raised
        /// while the defaults are set.
        /// </summary>
        public WorkTaskStateRules()
        {
            _enableCompletedOn = true;
            _enableCompletedOnMeterReading = true;
            _enableInspectionPassed = true;
            _enableIsComplete = true;
            _enableMonitoringPointReadingValue = true;
            _visibleCompletedOnMeterReading = true;
            _visibleInspectionPassed = true;
            _visibleMonitoringPointReadingValue = true;
        }

        /// <summary>
        /// There is no visibility flag for the completed-on date, so this field can be disabled but
        /// not hidden.
        /// </summary>
        public bool EnableCompletedOn
        {
            get => _enableCompletedOn;
            set => SetProperty(ref _enableCompletedOn, value);
        }

        public bool EnableCompletedOnMeterReading
        {
            get => _enableCompletedOnMeterReading;
            set => SetProperty(ref _enableCompletedOnMeterReading, value);
        }

        public bool EnableInspectionPassed
        {
            get => _enableInspectionPassed;
            set => SetProperty(ref _enableInspectionPassed, value);
        }

        /// <summary>
        /// Like the completed-on date, is-complete has only an enable flag and stays visible.
        /// </summary>
        public bool EnableIsComplete
        {
            get => _enableIsComplete;
            set => SetProperty(ref _enableIsComplete, value);
        }

        public bool EnableMonitoringPointReadingValue
        {
            get => _enableMonitoringPointReadingValue;
            set => SetProperty(ref _enableMonitoringPointReadingValue, value);
        }

        public bool VisibleCompletedOnMeterReading
        {
            get => _visibleCompletedOnMeterReading;
            set => SetProperty(ref _visibleCompletedOnMeterReading, value);
        }

        public bool VisibleInspectionPassed
        {
            get => _visibleInspectionPassed;
            set => SetProperty(ref _visibleInspectionPassed, value);
        }

        public bool VisibleMonitoringPointReadingValue
        {
            get => _visibleMonitoringPointReadingValue;
            set => SetProperty(ref _visibleMonitoringPointReadingValue, value);
        }
    }
}
