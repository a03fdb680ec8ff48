using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static class ListExtensions
    {
        /// <summary>
        /// Merges two lists where if the second list has values
        /// that are in the first list they will only be added to the
        /// resulting list once.
        /// </summary>
        public static List<T> Merge<T>(this List<T> first, List<T> second, Func<T, T, bool> compare)
        {
            List<T> result = new List<T>();
            foreach(T item in first)
            {
                result.Add(item);
            }

            foreach(T record in second)
            {
                // Checks against result, not first, so duplicates within second also collapse to
                // their first occurrence; duplicates already in first are all kept.
                bool found = result.Any(x => compare(record, x));

                // Each record scans the whole result, so cost grows with first times second.
                if (!found)
                {
                    result.Add(record);
                }
            }

            return result;
        }
    }
}
