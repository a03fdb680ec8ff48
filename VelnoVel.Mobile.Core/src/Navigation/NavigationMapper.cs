/*
 * Holds the navigation map as a dictionary keyed by page name; adds and lookups both lock that
 * dictionary, so calls from several threads are serialized.
 */
using System.Collections.Generic;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core.Navigation
{
    public class NavigationMapper : INavigationMapper
    {
        private readonly Dictionary<string, NavigationMapEntry> _entries = new Dictionary<string, NavigationMapEntry>();

        public INavigationMapper AddMapping(NavigationMapEntry entry)
        {
            Check.ArgumentNotNull(entry, nameof(entry));
            lock (_entries)
            {
                // A second entry for a page name throws instead of replacing the first, which is
                // why ConfigureNavigation asks ResolveMapping before adding.
                if (_entries.ContainsKey(entry.PageName))
                {
                    throw new MxpException("Navigation page name '{0}' is mapped already", entry.PageName);
                }
                _entries.Add(entry.PageName, entry);
            }
            return this;
        }

        public INavigationMapper AddMapping<TViewModel, TView>(string pageName)
        {
            return AddMapping(new NavigationMapEntry(pageName, typeof(TViewModel), typeof(TView)));
        }

        public NavigationMapEntry ResolveMapping(string pageName)
        {
            lock (_entries)
            {
                // Null is tested first because a Dictionary lookup throws on a null key; here it
                // reads as unmapped.
                return pageName != null && _entries.TryGetValue(pageName, out var entry) ? entry : null;
            }
        }
    }
}
