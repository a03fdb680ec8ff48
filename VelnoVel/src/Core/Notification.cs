using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Core
{
    /// <summary>
    /// Result of an operation: the messages it produced. It is valid while it holds no error;
    /// warnings and information leave it valid.
    /// </summary>
    public class Notification : IEnumerable<NotificationItem>
    {
        private readonly List<NotificationItem> _items = new List<NotificationItem>();

        public static Notification Success()
        {
            return new Notification();
        }

        public static Notification Failure(string message)
        {
            var notification = new Notification();
            notification.Add(new NotificationItem(message, SeverityType.Error));
            return notification;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(NotificationItem item)
        {
            Check.ArgumentNotNull(item, "item");
            _items.Add(item);
        }

        /// <summary>
        /// A null range adds nothing.
        /// </summary>
        public void AddRange(IEnumerable<NotificationItem> items)
        {
            if (items != null)
                _items.AddRange(items.ToList());
        }

        public bool IsValid()
        {
            return _items.All(item => item.Severity != SeverityType.Error);
        }

        public IEnumerable<NotificationItem> Warnings()
        {
            return _items.Where(item => item.Severity == SeverityType.Warning);
        }

        /// <summary>
        /// The messages joined with ", ".
        /// </summary>
        public override string ToString()
        {
            return ToString(", ");
        }

        public string ToString(string separator)
        {
            return string.Join(separator, _items.Select(item => item.Message));
        }

        /// <summary>
        /// The messages of one severity only, joined with ", ".
        /// </summary>
        public string ToString(SeverityType severity)
        {
            return string.Join(", ", _items.Where(item => item.Severity == severity).Select(item => item.Message));
        }

        public string ToStringWithLineFeeds()
        {
            return ToString(Environment.NewLine);
        }

        public IEnumerator<NotificationItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
