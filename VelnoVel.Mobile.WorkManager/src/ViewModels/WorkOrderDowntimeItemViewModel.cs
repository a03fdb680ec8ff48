/*
 * Wraps one WorkOrderDowntime as a selectable list item. It exposes the downtime's id, a duration
 * label, a selection flag and a command that opens the error screen for that downtime. The wrapped
 * downtime and the command are bindable and raise change notifications when they are replaced.
 */
using System;
using System.Globalization;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Converters;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	public class WorkOrderDowntimeItemViewModel : BindableObject, ISelectable
	{
		private readonly MobileTimeConverter _mobileTimeConverter = new MobileTimeConverter();
		private bool _isSelected;

		public WorkOrderDowntimeItemViewModel(WorkOrderDowntime workOrderDowntime)
		{
			WorkOrderDowntime = workOrderDowntime;

			ShowErrorsCommand = new MvxCommand(ShowErrors);
		}

		/// <summary>
		/// Reads Id.Value, so the wrapped downtime needs an id before this property is read.
		/// </summary>
		public long Id => WorkOrderDowntime.Id.Value;

		public bool IsSelected
		{
			get => _isSelected;
			set => SetProperty(ref _isSelected, value);
		}

		public string LabelDuration => AppResources.LabelDuration;

		private IMvxCommand _showErrorsCommand;

		public IMvxCommand ShowErrorsCommand
		{
			get => _showErrorsCommand;
			set => SetProperty(ref _showErrorsCommand, value);
		}

		private WorkOrderDowntime _workOrderDowntime;

		public WorkOrderDowntime WorkOrderDowntime
		{
			get => _workOrderDowntime;
			set => SetProperty(ref _workOrderDowntime, value);
		}

		/// <summary>
		/// Returns the not-specified text when the value is null or the converter yields null;
		/// otherwise it formats the converted time with the "D" long date pattern of the current
		/// culture.
		/// </summary>
		private string ConvertAndFormatMobileTime(DateTime? value)
		{
			var result = AppResources.CompletedOnNotSpecified;

			if (value != null)
			{
				var convertedValue = (DateTime?)_mobileTimeConverter.Convert(value, typeof(DateTime?), null, CultureInfo.CurrentUICulture);

				if (convertedValue != null)
					result = convertedValue.Value.ToString("D");
			}

			return result;
		}

		private void ShowErrors()
		{
			Mxp.App.NavigationService().ShowWorkOrderDowntimesErrors(WorkOrderDowntime);
		}
	}
}
