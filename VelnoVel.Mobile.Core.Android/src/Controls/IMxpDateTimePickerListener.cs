/*
 * Callbacks for a date-time picker: the chosen value, or cancellation.
 */
using System;

namespace VelnoVel.Mobile.Core.Controls
{
	public interface IMxpDateTimePickerListener
	{
		void OnDateTimeSet(DateTime dateTime);

		void OnCancel();
	}
}
