/*
 * Wraps one WorkTaskLabour as a bindable list row, which can also act as a group header titled
 * with PerformedOn as a long date. It exposes the selection state, whether the labour's staff
 * member is the one on the active user profile connection, and a command that navigates to the
 * labour's errors.
 */
using MvvmCross.Commands;
using System;
using System.Globalization;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Converters;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkTaskLabourItemViewModel : BindableObject, ISelectable
    {
        private readonly MobileTimeConverter _mobileTimeConverter = new MobileTimeConverter();
        private string _groupTitle;
        private bool _isGroup;
        private bool _isSelected;
        private IMvxCommand _showErrorsCommand;
        private WorkTaskLabour _workTaskLabour;

        /// <summary>
        /// WorkTaskLabour must be assigned before IsGroup, because the IsGroup setter reads
        /// WorkTaskLabour.PerformedOn; reversing these lines would throw NullReferenceException.
        /// </summary>
        public WorkTaskLabourItemViewModel(WorkTaskLabour workTaskLabour, bool isGroup)
        {
            WorkTaskLabour = workTaskLabour;
            IsGroup = isGroup;
            ShowErrorsCommand = new MvxCommand(ShowErrors);
        }

        /// <summary>
        /// Throws InvalidOperationException if the labour has no Id.
        /// </summary>
        public long Id => WorkTaskLabour.Id.Value;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string GroupTitle
        {
            get => _groupTitle;
            set => SetProperty(ref _groupTitle, value);
        }

        public bool IsGroup
        {
            get => _isGroup;
            set
            {
                SetProperty(ref _isGroup, value);
                // The title is recomputed on every set, even when the value is false or unchanged,
                // but not when WorkTaskLabour is replaced later.
                GroupTitle = ConvertAndFormatMobileTime(WorkTaskLabour.PerformedOn);
            }
        }

        /// <summary>
        /// Read live on each access, so it follows whichever connection is active at that moment.
        /// </summary>
        public bool MyStaffMember =>
            WorkTaskLabour.ServerStaffMemberId == Mxp.App.State().ActiveUserProfileConnection.StaffMemberId;

        public IMvxCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        public WorkTaskLabour WorkTaskLabour
        {
            get => _workTaskLabour;
            set => SetProperty(ref _workTaskLabour, value);
        }

        public string LabelOvertime => AppResources.LabelOvertime;

        /// <summary>
        /// Returns the not-specified text when the value is null or the converter gives back null;
        /// otherwise it returns the long date pattern of CurrentCulture, while the converter itself
        /// is given CurrentUICulture.
        /// </summary>
        private string ConvertAndFormatMobileTime(DateTime? value)
        {
            var convertedAndFormattedValue =
                AppResources.CompletedOnNotSpecified;

            if (value.HasValue)
            {
                // The converter returns object; the cast unboxes a DateTime or null and throws if
                // any other type comes back.
                var convertedValue = (DateTime?) _mobileTimeConverter.Convert(value, typeof(DateTime?), null,
                    CultureInfo.CurrentUICulture);

                if (convertedValue.HasValue)
                {
                    convertedAndFormattedValue =
                        convertedValue.Value.ToString("D"); // Long date format, country customized.
                }
            }

            return convertedAndFormattedValue;
        }

        private void ShowErrors()
        {
            Mxp.App.NavigationService().ShowLabourErrors(WorkTaskLabour);
        }
    }
}
