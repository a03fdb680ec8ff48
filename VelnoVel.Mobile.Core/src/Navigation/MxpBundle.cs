/*
 * Holds navigation parameters as a string-to-string map with each value stored as JSON text. Write
 * encodes an object under a key, and Read decodes it back to the requested type. Read returns the
 * caller's default when the key is absent.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Core.Serialization;

namespace VelnoVel.Mobile.Core.Navigation
{
    public class MxpBundle : IMxpBundle
    {
        private readonly IDictionary<string, string> _data;

        public MxpBundle()
        {
            _data = new Dictionary<string, string>();
        }

        public MxpBundle(IDictionary<string, string> items)
        {
            // Uses the given dictionary itself as storage, so writes through this bundle show up
            // in the caller's dictionary.
            _data = items;
        }

        public IDictionary<string, string> Data { get { return _data; } }

        public void Write(string key, object value)
        {
            // A null value is not written, so any earlier value under the key stays.
            if( value != null )
            {
                Data[key] = value.EncodeToJson();
            }
        }

        public int Count
        {
            get { return Data.Count; }
        }

        public T Read<T>(string key, T @default = default(T))
        {
            if( Data.ContainsKey( key ) )
            {
                return Data[key].DecodeFromJson<T>( default(T) );
            }
            return @default;
        }

        public static IMxpBundle WithParameter(string key, object value)
        {
            var bundle = new MxpBundle();
            bundle.Write( key, value );
            return bundle;
        }
    }
}
