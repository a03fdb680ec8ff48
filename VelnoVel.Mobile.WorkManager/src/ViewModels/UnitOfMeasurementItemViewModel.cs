/*
 * Represents one row of a unit-of-measurement lookup list, either a unit or a group header chosen
 * by the constructor's template key. It also exposes a clear-result command that this class never
 * assigns, so it stays null until a caller sets it.
 */
using System.Windows.Input;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class UnitOfMeasurementItemViewModel :
        ListLookupItemViewModel
    {
        #region Fields ********************************************************

        ICommand _clearLookupResultCommand;
        string _groupTitle;
        LookupUnitOfMeasurement _unitOfMeasurement;

        #endregion

        #region Constructors **************************************************

        public UnitOfMeasurementItemViewModel(
            LookupUnitOfMeasurement unitOfMeasurement)
            : base(ListLookupItemTemplateKey.UnitOfMeasurement)
        {
            Check.ArgumentNotNull(unitOfMeasurement, nameof(unitOfMeasurement));
            // The unit is written to the backing field directly, so SetProperty is not called
            // during construction, unlike the header constructor, which goes through the
            // GroupTitle setter.
            _unitOfMeasurement = unitOfMeasurement;
        }

        public UnitOfMeasurementItemViewModel(
            string groupTitle)
            : base(ListLookupItemTemplateKey.UnitOfMeasurementGroup)
        {
            // Only null is refused; a header row built here starts with UnitOfMeasurement null.
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));
            GroupTitle = groupTitle;
        }

        #endregion

        #region Properties ****************************************************

        /// <summary>
        /// Holds whatever command a caller assigns; nothing in this class sets it, so binding to it
        /// before assignment yields null.
        /// </summary>
        public ICommand ClearLookupResultCommand
        {
            get => _clearLookupResultCommand;
            set => SetProperty(ref _clearLookupResultCommand, value);
        }

        public string GroupTitle
        {
            get => _groupTitle;
            set => SetProperty(ref _groupTitle, value);
        }

        public LookupUnitOfMeasurement UnitOfMeasurement
        {
            get => _unitOfMeasurement;
            set => SetProperty(ref _unitOfMeasurement, value);
        }

        #endregion
    }
}
