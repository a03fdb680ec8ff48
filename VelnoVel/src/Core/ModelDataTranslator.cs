using System;

namespace VelnoVel.Core
{
    /// <summary>
    /// Normalises date and time values as models store and return them: a date-only value keeps the
    /// date part, a time value keeps the time of day. Values of other types pass unchanged.
    /// </summary>
    public static class ModelDataTranslator
    {
        public static T TranslateGetValue<T>(T value, bool onlyDate)
        {
            return onlyDate ? ToDate(value) : value;
        }

        public static T TranslateSetValue<T>(T value, bool onlyDate)
        {
            return onlyDate ? ToDate(value) : value;
        }

        public static T TranslateGetTimeValue<T>(T value)
        {
            return ToTime(value);
        }

        public static T TranslateSetTimeValue<T>(T value)
        {
            return ToTime(value);
        }

        private static T ToDate<T>(T value)
        {
            if (value is DateTime dateTime)
                return (T)(object)DateTime.SpecifyKind(dateTime.Date, dateTime.Kind);
            return value;
        }

        private static T ToTime<T>(T value)
        {
            if (value is DateTime dateTime)
                return (T)(object)new DateTime(dateTime.TimeOfDay.Ticks, dateTime.Kind);
            return value;
        }
    }
}
