// Stand-in for Mono.Android (Android host): DatePicker and TimePicker widgets (hold a date/time, raise changes).
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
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

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, month + 1, dayOfMonth);
            if (date == _date)
                return;
            _date = date;
            DateChanged?.Invoke(this, new DateChangedEventArgs(year, month, dayOfMonth));
        }

        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }
        }
    }

    public class TimePicker : FrameLayout
    {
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

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        private void SetTime(int hour, int minute)
        {
            if (hour == _hour && minute == _minute)
                return;
            (_hour, _minute) = (hour, minute);
            TimeChanged?.Invoke(this, new TimeChangedEventArgs(hour, minute));
        }

        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }
}
