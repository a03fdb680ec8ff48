// Stand-in for Mono.Android (Android host): Android.Util (Log, DisplayMetrics, IAttributeSet).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7
    }

    /// <summary>Android's log: lines are kept in the device's log buffer and go to HostDevice.LogWriter (none by default), in logcat's brief form.</summary>
    public static class Log
    {
        public static int Verbose(string tag, string msg) => Println(LogPriority.Verbose, tag, msg);

        public static int Debug(string tag, string msg) => Println(LogPriority.Debug, tag, msg);

        public static int Info(string tag, string msg) => Println(LogPriority.Info, tag, msg);

        public static int Warn(string tag, string msg) => Println(LogPriority.Warn, tag, msg);

        public static int Error(string tag, string msg) => Println(LogPriority.Error, tag, msg);

        /// <summary>
        /// Always true here; Android checks the tag's configured level, which by default lets only
        /// Info and above through.
        /// </summary>
        public static bool IsLoggable(string tag, LogPriority level) => true;

        /// <summary>The device's log buffer (the last 256 KB), as "logcat -d" dumps it.</summary>
        internal static readonly System.Text.StringBuilder Buffer = new System.Text.StringBuilder();

        public static int Println(LogPriority priority, string tag, string msg)
        {
            var line = $"{priority.ToString()[0]}/{tag}: {msg}";
            lock (Buffer)
            {
                Buffer.AppendLine(line);
                if (Buffer.Length > 256 * 1024)
                    Buffer.Remove(0, Buffer.Length - 256 * 1024);
            }

            var writer = Android.App.HostDevice.LogWriter;
            // With no writer it returns 0 though the line was still buffered; Android's Println
            // returns the number of bytes written, while the count here is the characters of the
            // formatted line.
            if (writer == null)
                return 0;
            lock (writer)
                writer.WriteLine(line);
            return line.Length;
        }
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These fixed defaults (720 by 1280 pixels, density 2, 320 dpi) describe no real display;
        /// on Android, metrics filled from the display or resources carry the device's values.
        /// </summary>
        public float Density { get; set; } = 2f;

        public float ScaledDensity { get; set; } = 2f;

        public int DensityDpi { get; set; } = 320;

        public float Xdpi { get; set; } = 320f;

        public float Ydpi { get; set; } = 320f;

        public int WidthPixels { get; set; } = 720;

        public int HeightPixels { get; set; } = 1280;
    }

    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }

        string PositionDescription { get; }

        string IdAttribute { get; }

        string ClassAttribute { get; }

        int StyleAttribute { get; }

        /// <summary>Local name of the attribute (without prefix).</summary>
        string GetAttributeName(int index);

        /// <summary>Namespace URI of the attribute ("" for none).</summary>
        string GetAttributeNamespace(int index);

        string GetAttributeValue(int index);

        /// <summary>The value of namespace:name; a null namespace matches an attribute of any namespace.</summary>
        string GetAttributeValue(string namespaceUri, string name);

        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);

        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);

        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
    }

    /// <summary>The attributes of one element of a layout file, as written.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly List<XAttribute> _attributes;
        private readonly XElement _element;

        internal XmlAttributeSet(XElement element)
        {
            _element = element;
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        public int AttributeCount => _attributes.Count;

        public string PositionDescription => "<" + _element.Name.LocalName + ">";

        public string IdAttribute => GetAttributeValue(ResourceTable.AndroidNs, "id");

        public string ClassAttribute => GetAttributeValue(string.Empty, "class");

        public int StyleAttribute => ResourceTable.IdOfReference(GetAttributeValue(string.Empty, "style"));

        public string GetAttributeName(int index) => _attributes[index].Name.LocalName;

        public string GetAttributeNamespace(int index) => _attributes[index].Name.NamespaceName;

        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name) =>
            _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;

        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue) =>
            ResourceTable.Resolve(GetAttributeValue(namespaceUri, attribute)) is { } v ? bool.Parse(v) : defaultValue;

        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue) =>
            ResourceTable.Resolve(GetAttributeValue(namespaceUri, attribute)) is { } v ? ResourceTable.ParseInt(v) : defaultValue;

        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var v = GetAttributeValue(namespaceUri, attribute);
            return v != null && ResourceTable.TryParseReference(v, out _, out _, out _) ? ResourceTable.IdOfReference(v) : defaultValue;
        }

        /// <summary>An android:* value with references resolved (null if absent).</summary>
        internal string Android(string name) => ResourceTable.Resolve(GetAttributeValue(ResourceTable.AndroidNs, name));

        /// <summary>An app (res-auto) value with references resolved (null if absent).</summary>
        internal string App(string name) => ResourceTable.Resolve(GetAttributeValue(ResourceTable.AutoNs, name));

        internal string Raw(string ns, string name) => GetAttributeValue(ns, name);
    }
}
