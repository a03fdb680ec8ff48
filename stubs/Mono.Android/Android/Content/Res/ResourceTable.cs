// Stand-in for Mono.Android (Android host): the resource table. Maps ids of the generated Resource classes back to
// (kind, name) and reads the embedded res/<kind>/<name>.xml files and res/values (see notes/ANDROID-RESOURCES.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        internal const string AutoNs = "http://schemas.android.com/apk/res-auto";

        private static readonly object Sync = new object();
        private static readonly Dictionary<string, string> KindOfClass = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool",
            ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Font"] = "font", ["Id"] = "id",
            ["Integer"] = "integer", ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals",
            ["Raw"] = "raw", ["String"] = "string", ["Style"] = "style", ["Transition"] = "transition", ["Xml"] = "xml"
        };

        private static Dictionary<int, (string Kind, string Name, bool Framework)> _byId;
        private static Dictionary<string, int> _byName;
        private static Dictionary<string, XElement> _values;
        private static Dictionary<string, Dictionary<string, int>> _attrSymbols;
        private static List<Assembly> _assemblies;
        private static int _nextId = 0x7f7f0000;

        /// <summary>The application assembly (set by the host) first, then the assemblies it references, then the rest loaded.</summary>
        internal static Assembly ApplicationAssembly { get; set; }

        internal static IReadOnlyList<Assembly> AppAssemblies()
        {
            lock (Sync)
            {
                if (_assemblies != null)
                    return _assemblies;
                var list = new List<Assembly>();
                void Visit(Assembly a)
                {
                    if (a == null || a.IsDynamic || list.Contains(a) || IsSystem(a.GetName().Name))
                        return;
                    list.Add(a);
                    foreach (var reference in a.GetReferencedAssemblies().Where(r => !IsSystem(r.Name)))
                    {
                        try
                        {
                            Visit(Assembly.Load(reference));
                        }
                        catch (IOException)
                        {
                        }
                    }
                }

                Visit(ApplicationAssembly ?? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(IsApplication) ?? Assembly.GetEntryAssembly());
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    Visit(a);
                var app = list.FirstOrDefault(IsApplication);
                if (app != null)
                {
                    list.Remove(app);
                    list.Insert(0, app);
                }

                return _assemblies = list;
            }
        }

        /// <summary>Forgets what was read, e.g. after the host named the application assembly.</summary>
        internal static void Reset()
        {
            lock (Sync)
            {
                _assemblies = null;
                _byId = null;
                _byName = null;
                _values = null;
                _attrSymbols = null;
            }
        }

        private static bool IsSystem(string name) =>
            name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) ||
            name == "mscorlib" || name == "netstandard" || name.StartsWith("xunit", StringComparison.Ordinal);

        private static bool IsApplication(Assembly a) =>
            !a.IsDynamic && a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()?.IsApplication == true;

        private static void EnsureIds()
        {
            lock (Sync)
            {
                if (_byId != null)
                    return;
                var byId = new Dictionary<int, (string, string, bool)>();
                var byName = new Dictionary<string, int>();
                var classes = new List<(Type Type, bool Framework)> { (typeof(Android.Resource), true) };
                foreach (var assembly in AppAssemblies())
                {
                    var designer = assembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()?.FullName;
                    var hasRes = assembly.GetManifestResourceNames().Any(n => n.StartsWith("res/", StringComparison.Ordinal));
                    if (designer == null && !hasRes)
                        continue;
                    var type = designer != null ? assembly.GetType(designer) : null;
                    type ??= assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Any(n => KindOfClass.ContainsKey(n.Name)));
                    if (type != null && type != typeof(Android.Resource))
                        classes.Add((type, false));
                }

                foreach (var (type, framework) in classes)
                {
                    foreach (var nested in type.GetNestedTypes())
                    {
                        if (!KindOfClass.TryGetValue(nested.Name, out var kind))
                            continue;
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            var id = (int)field.GetValue(null);
                            var key = Key(kind, field.Name, framework);
                            byId.TryAdd(id, (kind, field.Name, framework));
                            byName.TryAdd(key, id);
                        }
                    }
                }

                _byId = byId;
                _byName = byName;
            }
        }

        private static string Key(string kind, string name, bool framework) => (framework ? "android:" : string.Empty) + kind + "/" + name;

        internal static bool TryGetName(int id, out string kind, out string name, out bool framework)
        {
            EnsureIds();
            var found = _byId.TryGetValue(id, out var entry);
            (kind, name, framework) = entry;
            return found;
        }

        /// <summary>The id of kind/name; 0 when there is none.</summary>
        internal static int GetId(string kind, string name, bool framework = false)
        {
            EnsureIds();
            return _byName.TryGetValue(Key(kind, name, framework), out var id) ? id : 0;
        }

        /// <summary>Id of "@+id/x", "@id/x", "@android:id/x"; a new id is made for an @+id the Resource class lacks.</summary>
        internal static int IdOfReference(string reference)
        {
            if (!TryParseReference(reference, out var kind, out var name, out var framework))
                return int.TryParse(reference, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;
            var id = GetId(kind, name, framework);
            if (id == 0 && reference.StartsWith("@+", StringComparison.Ordinal))
            {
                lock (Sync)
                {
                    // Android assigns every @+id when resources are compiled; this stub instead
                    // makes a new id at run time, counting up from 0x7f7f0000 under the lock.
                    id = ++_nextId;
                    _byId[id] = (kind, name, framework);
                    _byName[Key(kind, name, framework)] = id;
                }
            }

            return id;
        }

        internal static bool TryParseReference(string value, out string kind, out string name, out bool framework)
        {
            kind = name = null;
            framework = false;
            if (string.IsNullOrEmpty(value) || (value[0] != '@' && value[0] != '?') || value == "@null")
                return false;
            var text = value.Substring(value.StartsWith("@+", StringComparison.Ordinal) ? 2 : 1);
            var colon = text.IndexOf(':');
            if (colon >= 0)
            {
                framework = text.Substring(0, colon) == "android";
                text = text.Substring(colon + 1);
            }

            var slash = text.IndexOf('/');
            kind = slash >= 0 ? text.Substring(0, slash) : "attr";
            name = slash >= 0 ? text.Substring(slash + 1) : text;
            return true;
        }

        /// <summary>Opens res/&lt;kind&gt;/&lt;name&gt;.&lt;ext&gt; from the app assembly first, then the libraries.</summary>
        internal static Stream Open(string kind, string name, string extension = ".xml")
        {
            var path = "res/" + kind + "/" + name + extension;
            foreach (var assembly in AppAssemblies())
            {
                var stream = assembly.GetManifestResourceStream(path);
                if (stream != null)
                    return stream;
            }

            return null;
        }

        internal static XElement LoadXml(int id, string expectedKind)
        {
            if (!TryGetName(id, out var kind, out var name, out _) || (expectedKind != null && kind != expectedKind))
                throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
            using var stream = Open(kind, name) ?? throw new Resources.NotFoundException($"File res/{kind}/{name}.xml from resource ID #0x{id:x}");
            return XDocument.Load(stream, LoadOptions.SetLineInfo).Root;
        }

        private static void EnsureValues()
        {
            lock (Sync)
            {
                if (_values != null)
                    return;
                var values = new Dictionary<string, XElement>();
                var symbols = new Dictionary<string, Dictionary<string, int>>();
                foreach (var assembly in AppAssemblies())
                {
                    foreach (var resourceName in assembly.GetManifestResourceNames()
                                 .Where(n => n.StartsWith("res/values/", StringComparison.Ordinal) && n.EndsWith(".xml", StringComparison.Ordinal)))
                    {
                        using var stream = assembly.GetManifestResourceStream(resourceName);
                        var root = XDocument.Load(stream).Root;
                        foreach (var element in root.Descendants())
                        {
                            var name = (string)element.Attribute("name");
                            if (name == null)
                                continue;
                            var kind = element.Name.LocalName switch
                            {
                                "item" => (string)element.Attribute("type"),
                                "string-array" or "integer-array" => "array",
                                "declare-styleable" or "public" or "eat-comment" => null,
                                var other => other
                            };
                            if (kind == "attr")
                            {
                                var map = element.Elements().Where(e => e.Name.LocalName is "enum" or "flag")
                                    .ToDictionary(e => (string)e.Attribute("name"), e => ParseInt((string)e.Attribute("value")));
                                if (map.Count > 0)
                                    symbols.TryAdd(name, map);
                                continue;
                            }

                            if (kind != null && element.Parent == root)
                                values.TryAdd(kind + "/" + name, element);
                        }
                    }
                }

                _values = values;
                _attrSymbols = symbols;
            }
        }

        /// <summary>The element of a value resource (bool, color, dimen, string, style, ...), or null.</summary>
        internal static XElement GetValueElement(string kind, string name)
        {
            EnsureValues();
            return _values.TryGetValue(kind + "/" + name, out var e) ? e : null;
        }

        internal static XElement GetValueElement(int id, string expectedKind)
        {
            if (!TryGetName(id, out var kind, out var name, out var framework) || (expectedKind != null && kind != expectedKind))
                throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
            return (framework ? FrameworkValue(kind, name) : null) ?? GetValueElement(kind, name)
                   ?? throw new Resources.NotFoundException($"Resource ID #0x{id:x} ({kind}/{name})");
        }

        /// <summary>
        /// This stub knows only white, black and transparent as framework colors, and any other
        /// android:color name gives null. Android defines more framework colors, such as
        /// darker_gray.
        /// </summary>
        private static XElement FrameworkValue(string kind, string name) => kind == "color"
            ? name switch
            {
                "white" => new XElement("color", "#ffffffff"),
                "black" => new XElement("color", "#ff000000"),
                "transparent" => new XElement("color", "#00000000"),
                _ => null
            }
            : null;

        /// <summary>Follows @kind/name references (and ?attr through the theme) to the plain value text; null for @null or unknown.</summary>
        internal static string Resolve(string value, int depth = 0)
        {
            if (value == null || depth > 10)
                return value;
            if (value.StartsWith("?", StringComparison.Ordinal))
            {
                TryParseReference(value, out _, out var attr, out _);
                return Resolve(ThemeAttribute(attr), depth + 1);
            }

            if (!TryParseReference(value, out var kind, out var name, out var framework))
                return value == "@null" ? null : value;
            if (kind is "id" or "drawable" or "layout" or "menu" or "anim" or "xml" or "mipmap" or "style" or "font" or "raw")
                return value;
            var element = (framework ? FrameworkValue(kind, name) : null) ?? GetValueElement(kind, name);
            return element == null ? null : Resolve(element.Value.Trim(), depth + 1);
        }

        /// <summary>Value of an attribute in the application theme (its style and the styles it inherits).</summary>
        internal static string ThemeAttribute(string attr)
        {
            var theme = Android.App.HostDevice.ThemeName;
            return theme == null ? null : StyleItem(theme, attr);
        }

        /// <summary>An item of a style or of its parents (explicit parent="" or the dotted name prefix).</summary>
        internal static string StyleItem(string style, string attr, int depth = 0)
        {
            if (style == null || depth > 20)
                return null;
            if (style.StartsWith("@", StringComparison.Ordinal))
            {
                TryParseReference(style, out _, out style, out var framework);
                // A style in the android: namespace gives null here, so items inherited from a
                // framework parent theme are not found. Android resolves theme attributes through
                // framework styles as well.
                if (framework)
                    return null;
            }

            var element = GetValueElement("style", style);
            if (element == null)
                return null;
            var item = element.Elements().FirstOrDefault(e => e.Name.LocalName == "item" &&
                                                              ((string)e.Attribute("name") == attr || (string)e.Attribute("name") == "android:" + attr));
            if (item != null)
                return item.Value.Trim();
            var parent = (string)element.Attribute("parent");
            if (parent == null && style.Contains('.'))
                parent = style.Substring(0, style.LastIndexOf('.'));
            return StyleItem(parent, attr, depth + 1);
        }

        /// <summary>The value of an enum/flag name of an attribute (flags joined with '|'), or null.</summary>
        internal static int? AttributeSymbol(string attr, string value)
        {
            EnsureValues();
            if (!_attrSymbols.TryGetValue(attr, out var map))
                return null;
            var result = 0;
            foreach (var part in value.Split('|'))
            {
                if (!map.TryGetValue(part.Trim(), out var n))
                    return null;
                result |= n;
            }

            return result;
        }

        internal static int ParseInt(string text)
        {
            text = text?.Trim() ?? "0";
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? unchecked((int)uint.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>Parses #RGB, #ARGB, #RRGGBB, #AARRGGBB into an ARGB int.</summary>
        internal static int ParseColor(string text)
        {
            if (string.IsNullOrEmpty(text) || text[0] != '#')
                throw new Java.Lang.IllegalArgumentException("Unknown color: " + text);
            var hex = text.Substring(1);
            if (hex.Length is 3 or 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "ff" + hex;
            if (hex.Length != 8)
                throw new Java.Lang.IllegalArgumentException("Unknown color: " + text);
            return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        /// <summary>A dimension in pixels ("16dp", "12sp", "3px", "1in" ...), using the display density.</summary>
        internal static float ParseDimension(string text)
        {
            text = text.Trim();
            var unitStart = text.Length;
            while (unitStart > 0 && char.IsLetter(text[unitStart - 1]))
                unitStart--;
            var number = float.Parse(text.Substring(0, unitStart), NumberStyles.Float, CultureInfo.InvariantCulture);
            var metrics = Resources.System.DisplayMetrics;
            return text.Substring(unitStart) switch
            {
                "dp" or "dip" => number * metrics.Density,
                "sp" => number * metrics.ScaledDensity,
                "pt" => number * metrics.Xdpi / 72f,
                "in" => number * metrics.Xdpi,
                "mm" => number * metrics.Xdpi / 25.4f,
                _ => number
            };
        }
    }
}
