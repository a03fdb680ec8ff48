/*
 * Holds swappable clock delegates and helpers that move a nullable date by a time-zone offset
 * given in fractional hours. Callers read the time through Now, LocalNow and UtcNow, which tests
 * or hosts may reassign, and Reset puts the defaults back. ShiftDate adds the offset and
 * ShiftDateInverse subtracts it, both through one private routine.
 */
using System;

namespace VelnoVel.Core
{
    public static class SystemTime
    {
        /// <summary>
        /// Now returns UTC, the same as UtcNow, not local time; these are public writable fields,
        /// so a reassignment affects every caller until Reset runs.
        /// </summary>
        public static Func<DateTime> Now = () => DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
        public static Func<DateTime> LocalNow = () => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Local);
        public static Func<DateTime> UtcNow = () => DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);

        public static void Reset()
        {
            Now = () => DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
            LocalNow = () => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Local);
            UtcNow = () => DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
        }

        public static DateTime? ShiftDateInverse(DateTime? dateToAssign, double timeZoneOffset)
        {
            return ShiftDate(dateToAssign, timeZoneOffset, true);
        }

        public static DateTime? ShiftDate(DateTime? dateToAssign, double timeZoneOffset)
        {
            return ShiftDate(dateToAssign, timeZoneOffset, false);
        }

        /// <summary>
        /// A null date comes back as null.
        /// </summary>
        private static DateTime? ShiftDate(DateTime? dateToAssign, double timeZoneOffset, bool invert)
        {
            var shiftedDate = dateToAssign;
            if (dateToAssign != null)
            {
                // Zero offset returns the input unchanged.
                if ((timeZoneOffset > 0) || (timeZoneOffset < 0))
                {
                    // The cast truncates toward zero, so -5.5 gives hourShift -5 and minuteShift
                    // -30, keeping both parts the same sign; fractions under a minute are dropped,
                    // e.g. 0.01 hours gives 0 minutes.
                    var hourShift = (int)timeZoneOffset;
                    // Example: offset 5.5 gives hourShift 5 and 5.5 - 5 = 0.5, so 30 minutes; an
                    // offset of 0.5 gives hourShift 0 and the same 30 minutes.
                    var minuteShift = (int)((timeZoneOffset - hourShift) * 60.0);

                    if (invert)
                    {
                        // Example: 10:00 with offset 5.5 becomes 04:30 here and 15:30 in the
                        // branch below.
                        shiftedDate = dateToAssign + new TimeSpan((hourShift == 0 ? 0 : -hourShift), (minuteShift == 0 ? 0 : -minuteShift), 0);
                    }
                    else
                    {
                        shiftedDate = dateToAssign + new TimeSpan((hourShift == 0 ? 0 : hourShift), (minuteShift == 0 ? 0 : minuteShift), 0);
                    }
                }
            }
            return shiftedDate;
        }
    }
}
