/*
 * Key-value bundle whose Data exposes entries as strings, while Write accepts any object and
 * Read<T> returns a typed value or the supplied default.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.Core.Navigation
{
    public interface IMxpBundle
    {
        int Count { get; }
        IDictionary<string, string> Data { get; }

        T Read<T>(string key, T @default = default);
        void Write(string key, object value);
    }
}
