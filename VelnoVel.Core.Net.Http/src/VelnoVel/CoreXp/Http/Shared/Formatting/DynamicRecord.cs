using System.Collections.Generic;
using System.Dynamic;

namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    /// <summary>
    /// Record whose fields are held by name; readable and writable through the indexer or as
    /// dynamic members. Reading a field that is not there gives null.
    /// </summary>
    public class DynamicRecord : DynamicObject, IDynamicRecord
    {
        private readonly Dictionary<string, object> _data;

        public DynamicRecord()
        {
            _data = new Dictionary<string, object>();
        }

        public DynamicRecord(IDictionary<string, object> data)
        {
            _data = new Dictionary<string, object>(data);
        }

        public object this[string key]
        {
            get
            {
                object value;
                return _data.TryGetValue(key, out value) ? value : null;
            }
            set { _data[key] = value; }
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _data.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }
    }

    public interface ILookupRecord : IDynamicRecord
    {
    }

    public interface IBrowseRecord : IDynamicRecord
    {
    }
}
