// Stand-in for Mono.Android (Android host): DatePicker and TimePicker widgets (they hold a date / a time).
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    /// <summary>
    /// DatePicker and TimePicker only keep the values set on them and fire no change listeners.
    /// </summary>
    public class DatePicker : FrameLayout
    {
        private DateTime _date = DateTime.Today;

        public DatePicker(Context context) : this(context, null)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DateTime DateTime
        {
            get => _date;
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public int Year => _date.Year;

        /// <summary>Zero-based month, as on Android.</summary>
        public int Month => _date.Month - 1;

        public int DayOfMonth => _date.Day;

        public void UpdateDate(int year, int month, int dayOfMonth) => _date = new DateTime(year, month + 1, dayOfMonth);
    }

    public class TimePicker : FrameLayout
    {
        /// <summary>
        /// Both start at 0, so a new TimePicker holds 0:00, where Android starts at the current
        /// time.
        /// </summary>
        private int _hour;
        private int _minute;

        public TimePicker(Context context) : this(context, null)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int Hour
        {
            get => _hour;
            set => SetTime(value, _minute);
        }

        public int Minute
        {
            get => _minute;
            set => SetTime(_hour, value);
        }

        private void SetTime(int hour, int minute) => (_hour, _minute) = (hour, minute);
    }
}
