/*
 * Holds bindable flags that decide how spare lines of a work task can be used: whether adding and
 * editing spares is enabled, whether editing is enabled, and whether approved quantity, used
 * quantity, unit price and warehouse are visible. Each setter goes through
 * BindableObject.SetProperty.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkTaskSpareStateRules : BindableObject
    {
        /// <summary>
        /// No constructor sets these, so every flag starts false and all four columns are hidden
        /// until a caller switches them on; WorkTaskStateRules starts from true instead.
        /// </summary>
        private bool _addAndEditSparesFeatureEnabled;
        private bool _editEnabled;
        private bool _quantityApprovedVisible;
        private bool _quantityUsedVisible;
        private bool _unitPriceVisible;
        private bool _warehouseVisible;

        public bool AddAndEditSparesFeatureEnabled
        {
            get => _addAndEditSparesFeatureEnabled;
            set => SetProperty(ref _addAndEditSparesFeatureEnabled, value);
        }

        public bool EditEnabled
        {
            get => _editEnabled;
            set => SetProperty(ref _editEnabled, value);
        }

        public bool QuantityApprovedVisible
        {
            get => _quantityApprovedVisible;
            set => SetProperty(ref _quantityApprovedVisible, value);
        }

        public bool QuantityUsedVisible
        {
            get => _quantityUsedVisible;
            set => SetProperty(ref _quantityUsedVisible, value);
        }

        public bool UnitPriceVisible
        {
            get => _unitPriceVisible;
            set => SetProperty(ref _unitPriceVisible, value);
        }

        public bool WarehouseVisible
        {
            get => _warehouseVisible;
            set => SetProperty(ref _warehouseVisible, value);
        }
    }
}
