/*
 * Models pages of dynamic records. DynamicDataPage stores the skip and take values it is given,
 * unchecked, and passes the records to HypermediaEntity as its content. Lookup and browse pages
 * fix the record type. Each record type can be built empty or from a name-to-value dictionary
 * handed to DynamicRecord.
 */
using VelnoVel.Core.Net.Http.Hypermedia;
using System.Collections.Generic;

namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    public class DynamicDataPage<T> : HypermediaEntity<IEnumerable<T>>, IDynamicDataPage<T> where T : IDynamicRecord
    {
        public DynamicDataPage(int skip, int take, IEnumerable<T> content) : base(content)
        {
            Skip = skip;
            Take = take;
        }

        #region Implementation of IDynamicDataPage
        public int Skip { get; }

        public int Take { get; }
        #endregion
    }

    public class LookupDataPage : DynamicDataPage<LookupRecord>
    {
        /// <summary>
        /// Takes a List, which is passed on as the IEnumerable content.
        /// </summary>
        public LookupDataPage(int skip, int take, List<LookupRecord> data) : base(skip, take, data)
        {
        }
    }

    public class BrowseDataPage : DynamicDataPage<BrowseRecord>
    {
        public BrowseDataPage(int skip, int take, List<BrowseRecord> data) : base(skip, take, data)
        {
        }
    }

    public class LookupRecord : DynamicRecord, ILookupRecord
    {
        public LookupRecord()
        { }

        public LookupRecord(IDictionary<string, object> data) : base(data)
        { }
    }

    public class BrowseRecord : DynamicRecord, IBrowseRecord
    {
        public BrowseRecord()
        { }

        public BrowseRecord(IDictionary<string, object> data) : base(data)
        { }
    }
}
