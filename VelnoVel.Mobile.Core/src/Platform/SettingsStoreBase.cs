/*
 * Gives settings stores a typed read and write layer. Values are routed by their type code to the
 * matching primitive method of the subclass's Reader and Writer, and any other type is stored as
 * JSON. Subclasses supply only the existence check, removal, clearing and saving. Every public
 * member takes one shared lock, so calls from several threads are serialized around the storage.
 */
using System;
using System.Globalization;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Serialization;

namespace VelnoVel.Mobile.Core.Platform
{
    public abstract class SettingsStoreBase : ISettingsStore
    {
        public abstract ISettingsReader Reader { get; }

        public abstract ISettingsWriter Writer { get; }

        /// <summary>
        /// Monitor locks are re-entrant, so GetValue and InsertOrUpdate can call Contains while
        /// already holding this lock.
        /// </summary>
        private readonly object _syncRoot = new object();
        
        protected SettingsStoreBase()
        {
        }

        public void Clear()
        {
            lock( _syncRoot )
            {
                OnClear();
            }
        }

        public bool Contains(string key)
        {
            lock( _syncRoot )
            {
                return OnContains( key );
            }
        }

        public T GetValue<T>(string key)
        {
            lock( _syncRoot )
            {
                // Reads only after confirming the key exists, so a missing key yields default(T)
                // without consulting the Reader.
                return Contains( key )
                    ? this.GetValueOrDefault( key, default(T) )
                    : default(T);
            }
        }
        /// <summary>
        /// Returns whether the key existed before this write, which tells an insert from an update.
        /// For example, storing the int 5 under a new key goes to PutInt and returns false.
        /// </summary>
        public bool InsertOrUpdate<T>(string key, T value)
        {
            lock( _syncRoot )
            {
                // Checked before writing, because after the write the answer could no longer tell
                // an insert from an update.
                var exists = Contains( key );
                switch (ReflectionTools.GetTypeCode( typeof(T) ))
                {
                    case TypeCode.Boolean:
                        Writer.PutBoolean( key, Convert.ToBoolean( value, CultureInfo.CurrentCulture ) );
                        break;
                    case TypeCode.Int64:
                        Writer.PutLong( key, Convert.ToInt64( value, CultureInfo.CurrentCulture ) );
                        break;
                    case TypeCode.String:
                        Writer.PutString( key, Convert.ToString( value, CultureInfo.CurrentCulture ) );
                        break;
                    case TypeCode.Int32:
                        Writer.PutInt( key, Convert.ToInt32( value, CultureInfo.CurrentCulture ) );
                        break;
                    case TypeCode.Single:
                        Writer.PutFloat( key, Convert.ToSingle( value, CultureInfo.CurrentCulture ) );
                        break;
                    case TypeCode.DateTime:
                        // A DateTime is kept as its tick count in a long entry, and reading it
                        // goes through Reader.GetDateTime.
                        var ts = Convert.ToDateTime( value, CultureInfo.CurrentCulture );
                        Writer.PutLong( key, ts.Ticks );
                        break;
                    // Every type whose code is not one of the six cases above is stored as JSON.
                    default:
                        Writer.PutJsonObject( key, value );
                        break;
                }

                return exists;
            }
        }

        public bool Remove(string key)
        {
            lock( _syncRoot )
            {
                if( OnContains( key ) )
                {
                    OnRemove( key );
                    return true;
                }
                return false;
            }
        }

        public void Save()
        {
            lock( _syncRoot )
            {
                OnSave();
            }
        }

        public bool TryGetValue<T>(string key, out T value, T @default)
        {
            // Set before locking, so the out parameter holds the caller's default whenever the key
            // is missing.
            value = @default;
            lock( _syncRoot )
            {
                if( OnContains( key ) )
                {
                    value = this.GetValueOrDefault( key, @default );
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Mirrors the type switch in InsertOrUpdate so that each type is read with the method it
        /// was written with. The default is converted to that primitive type first so the Reader
        /// can return it as the fallback.
        /// </summary>
        private T GetValueOrDefault<T>(string key, T @default = default(T))
        {
            var code = ReflectionTools.GetTypeCode( typeof(T) );
            switch (code)
            {
                case TypeCode.Boolean:
                    return (T)(object)Reader.GetBoolean( key, Convert.ToBoolean( @default, CultureInfo.CurrentCulture ) );
                case TypeCode.Int64:
                    return (T)(object)Reader.GetLong( key, Convert.ToInt64( @default, CultureInfo.CurrentCulture ) );
                case TypeCode.String:
                    // Convert.ToString turns a null default into an empty string, so the Reader
                    // receives an empty string rather than null as its fallback.
                    return (T)(object)Reader.GetString( key, Convert.ToString( @default, CultureInfo.CurrentCulture ) );
                case TypeCode.Int32:
                    return (T)(object)Reader.GetInt( key, Convert.ToInt32( @default, CultureInfo.CurrentCulture ) );
                case TypeCode.Single:
                    return (T)(object)Reader.GetFloat( key, Convert.ToSingle( @default, CultureInfo.CurrentCulture ) );
                case TypeCode.DateTime:
                    var value = Convert.ToDateTime( @default, CultureInfo.CurrentCulture );
                    return (T)(object)Reader.GetDateTime( key, value );
                default:
                    // the storage is of a non primitive type, look
                    // for the DTO as JSON
                    return (T)(object)Reader.GetJsonObject<T>( key, @default );
            }
        }

        /// <summary>
        /// These subclass hooks are called only while the lock is held.
        /// </summary>
        protected abstract void OnClear();

        protected abstract bool OnContains(string key);

        protected abstract void OnRemove(string key);

        protected abstract void OnSave();
    }
}
