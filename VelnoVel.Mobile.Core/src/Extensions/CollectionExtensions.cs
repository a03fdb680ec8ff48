using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace VelnoVel.Mobile.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The items' invariant text joined with the delimiter; an empty list gives "".
        /// </summary>
        public static string ToDelimitedString<T>(this IEnumerable<T> items, string delimiter)
        {
            return string.Join(delimiter, items.Select(item => string.Format(CultureInfo.InvariantCulture, "{0}", item)));
        }

        /// <summary>
        /// A new observable collection holding the items.
        /// </summary>
        public static ObservableCollection<T> AsObservable<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }
    }
}
