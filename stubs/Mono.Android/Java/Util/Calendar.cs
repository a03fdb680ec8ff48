// Stand-in for Mono.Android (Android host): java.util.Calendar and Locale over System.DateTime/CultureInfo.
using System;
using System.Globalization;

namespace Java.Util
{
    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14
    }

    public class Calendar : Java.Lang.Object
    {
        private DateTimeOffset _time = DateTimeOffset.Now;

        public static Calendar Instance => new Calendar();

        public long TimeInMillis
        {
            get => _time.ToUnixTimeMilliseconds();
            set => _time = DateTimeOffset.FromUnixTimeMilliseconds(value).ToLocalTime();
        }

        public void Add(CalendarField field, int amount)
        {
            switch (field)
            {
                case CalendarField.Year: _time = _time.AddYears(amount); break;
                case CalendarField.Month: _time = _time.AddMonths(amount); break;
                case CalendarField.DayOfMonth: _time = _time.AddDays(amount); break;
                case CalendarField.HourOfDay: _time = _time.AddHours(amount); break;
                case CalendarField.Minute: _time = _time.AddMinutes(amount); break;
                case CalendarField.Second: _time = _time.AddSeconds(amount); break;
                // Any field value not listed above adds milliseconds, where Java's Calendar.add
                // uses that field's own unit or throws.
                default: _time = _time.AddMilliseconds(amount); break;
            }
        }
    }

    public class Locale : Java.Lang.Object
    {
        private readonly CultureInfo _culture;

        private Locale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string Language => _culture.TwoLetterISOLanguageName;

        /// <summary>Java form: language_COUNTRY (e.g. en_US).</summary>
        public override string ToString() => _culture.Name.Replace('-', '_');
    }
}
