// Stand-in for Mono.Android (Android host): ISharedPreferences kept in Android's XML form in
// <data folder>/shared_prefs/<name>.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        float GetFloat(string key, float defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);

        ICollection<string> GetStringSet(string key, ICollection<string> defValues);

        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor Clear();

        bool Commit();

        void Apply();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);

        ISharedPreferencesEditor Remove(string key);
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        /// <summary>
        /// Listeners are held by strong references here; Android keeps them weakly, so there a
        /// listener with no other reference can stop being called.
        /// </summary>
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
        private readonly Dictionary<string, object> _map;
        private readonly string _path;

        private SharedPreferences(string path)
        {
            _path = path;
            _map = Load(path);
        }

        /// <summary>One instance per name and data folder, as on Android.</summary>
        internal static SharedPreferences Open(string name)
        {
            var path = Path.Combine(Android.App.HostDevice.Folder("shared_prefs"), name + ".xml");
            lock (Open_)
            {
                if (!Open_.TryGetValue(path, out var prefs))
                    Open_[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_map)
                    return new Dictionary<string, object>(_map);
            }
        }

        public bool Contains(string key)
        {
            lock (_map)
                return _map.ContainsKey(key);
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public float GetFloat(string key, float defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key, defValues);

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_listeners)
                if (!_listeners.Contains(listener))
                    _listeners.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_listeners)
                _listeners.Remove(listener);
        }

        /// <summary>A stored value of another type fails as Java's cast does.</summary>
        private T Get<T>(string key, T defValue)
        {
            lock (_map)
            {
                if (key == null || !_map.TryGetValue(key, out var value))
                    return defValue;
                if (value is T typed)
                    return typed;
                throw new InvalidCastException($"{value.GetType().Name} cannot be cast to {typeof(T).Name} (preference '{key}')");
            }
        }

        private void Apply(bool clear, Dictionary<string, object> changes)
        {
            var changed = new List<string>();
            lock (_map)
            {
                if (clear)
                    _map.Clear();
                foreach (var pair in changes)
                {
                    if (pair.Value == null)
                    {
                        if (_map.Remove(pair.Key))
                            changed.Add(pair.Key);
                    }
                    else if (!_map.TryGetValue(pair.Key, out var old) || !Equals(old, pair.Value))
                    {
                        _map[pair.Key] = pair.Value;
                        changed.Add(pair.Key);
                    }
                }

                Save();
            }

            ISharedPreferencesOnSharedPreferenceChangeListener[] listeners;
            lock (_listeners)
                listeners = _listeners.ToArray();
            // Listeners run on the thread that commits, after the write; Android posts these
            // callbacks to the main thread.
            foreach (var key in changed)
                foreach (var listener in listeners)
                    listener.OnSharedPreferenceChanged(this, key);
        }

        private static Dictionary<string, object> Load(string path)
        {
            var map = new Dictionary<string, object>();
            if (!File.Exists(path))
                return map;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var key = (string)e.Attribute("name");
                var value = (string)e.Attribute("value");
                map[key] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(value),
                    "int" => int.Parse(value, CultureInfo.InvariantCulture),
                    "long" => long.Parse(value, CultureInfo.InvariantCulture),
                    "float" => float.Parse(value, CultureInfo.InvariantCulture),
                    "set" => e.Elements().Select(s => s.Value).ToList(),
                    _ => e.Value
                };
            }

            return map;
        }

        private void Save()
        {
            var root = new XElement("map", _map.Select(p => p.Value switch
            {
                bool b => new XElement("boolean", new XAttribute("name", p.Key), new XAttribute("value", b ? "true" : "false")),
                int i => new XElement("int", new XAttribute("name", p.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))),
                long l => new XElement("long", new XAttribute("name", p.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture))),
                float f => new XElement("float", new XAttribute("name", p.Key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture))),
                ICollection<string> set => new XElement("set", new XAttribute("name", p.Key), set.Select(s => new XElement("string", s))),
                var s => new XElement("string", new XAttribute("name", p.Key), s.ToString())
            }));
            var temp = _path + ".tmp";
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(temp);
            File.Move(temp, _path, true);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private Dictionary<string, object> _changes = new Dictionary<string, object>();
            private bool _clear;

            internal Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            public ISharedPreferencesEditor Clear()
            {
                lock (this)
                    _clear = true;
                return this;
            }

            /// <summary>Writes the pending changes (and forgets them, so the editor can be reused).</summary>
            public bool Commit()
            {
                Dictionary<string, object> changes;
                bool clear;
                lock (this)
                {
                    changes = _changes;
                    clear = _clear;
                    _changes = new Dictionary<string, object>();
                    _clear = false;
                }

                _owner.Apply(clear, changes);
                // Always true here, since a failed write throws out of Save; Android's commit
                // returns false instead.
                return true;
            }

            /// <summary>
            /// Writes to disk before returning, unlike Android's apply, which updates memory at
            /// once and writes in the background.
            /// </summary>
            public void Apply() => Commit();

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values?.ToList());

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            private ISharedPreferencesEditor Put(string key, object value)
            {
                lock (this)
                    _changes[key] = value;
                return this;
            }
        }
    }
}
