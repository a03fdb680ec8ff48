using Newtonsoft.Json;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    /// <summary>
    /// What a list lookup screen is opened with. It travels in the navigation bundle as JSON, so it
    /// is rebuilt through its constructor; the operation is set again before every fetch and is not
    /// written to the bundle.
    /// </summary>
    public abstract class ListLookupContext
    {
        protected ListLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, LookupOptions options)
        {
            NavigationKey = navigationKey;
            ViewTitle = viewTitle;
            SearchOnlineOnly = searchOnlineOnly;
            Options = options;
        }

        /// <summary>
        /// The page name of the lookup; closing the lookup goes back from it.
        /// </summary>
        public string NavigationKey { get; }

        public string ViewTitle { get; }

        /// <summary>
        /// True: a submitted search fetches again. False: the fetched list is filtered on the device.
        /// </summary>
        public bool SearchOnlineOnly { get; }

        public LookupOptions Options { get; }

        [JsonIgnore]
        public IOperationContext<WorkManagerContext> Operation { get; set; }
    }

    /// <summary>
    /// A list lookup context with the criteria its fetch command reads.
    /// </summary>
    public abstract class ListLookupContext<TCriteria> : ListLookupContext where TCriteria : LookupCriteria
    {
        protected ListLookupContext(string navigationKey, string viewTitle, bool searchOnlineOnly, TCriteria criteria, LookupOptions options)
            : base(navigationKey, viewTitle, searchOnlineOnly, options)
        {
            Criteria = criteria;
        }

        public TCriteria Criteria { get; }
    }
}
