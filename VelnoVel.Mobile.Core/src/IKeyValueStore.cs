/*
 * Typed key-value storage with insert-or-update, removal, clearing and lookups; TryGetValue takes
 * a fallback that defaults to default(T).
 */
namespace VelnoVel.Mobile.Core
{
    public interface IKeyValueStore
    {
        void Clear();
        bool Remove(string key);
        bool InsertOrUpdate<T>(string key, T value);
        T GetValue<T>(string key);
        bool Contains(string key);
        bool TryGetValue<T>(string key, out T value, T @default = default(T));
    }
}
