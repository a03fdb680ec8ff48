// Stand-in for Mono.Android (Android host): Android.Content.Res.Resources over the resource table, plus Configuration.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public int ScreenWidthDp { get; set; } = 360;

        public int ScreenHeightDp { get; set; } = 640;

        public int SmallestScreenWidthDp { get; set; } = 360;

        public float FontScale { get; set; } = 1f;

        public Java.Util.Locale Locale => Java.Util.Locale.Default;
    }

    public class Resources : Java.Lang.Object
    {
        private Resources()
        {
        }

        /// <summary>The one set of resources of this device (framework and app ids share one table here).</summary>
        public static Resources System { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public bool GetBoolean(int id) => bool.Parse(Value(id, "bool"));

        public int GetInteger(int id) => ResourceTable.ParseInt(Value(id, "integer"));

        public float GetDimension(int id) => ResourceTable.ParseDimension(Value(id, "dimen"));

        public int GetDimensionPixelSize(int id)
        {
            var px = GetDimension(id);
            var size = (int)(px + (px >= 0 ? 0.5f : -0.5f));
            return size != 0 ? size : px == 0 ? 0 : px > 0 ? 1 : -1;
        }

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        public int GetColor(int id) => ResourceTable.ParseColor(Value(id, "color"));

        /// <summary>
        /// The theme is ignored here; Android uses it to resolve theme attributes inside colour
        /// state lists.
        /// </summary>
        public int GetColor(int id, Theme theme) => GetColor(id);

        public string GetString(int id) => Unescape(Value(id, "string"));

        public string GetString(int id, params object[] formatArgs) => JavaFormat(GetString(id), formatArgs);

        public string[] GetStringArray(int id) =>
            ResourceTable.GetValueElement(id, "array").Elements().Select(e => Unescape(ResourceTable.Resolve(e.Value.Trim()))).ToArray();

        /// <summary>A drawable resource: a BitmapDrawable for a picture file, a plain Drawable for XML (vector, shape, selector).</summary>
        public Drawable GetDrawable(int id)
        {
            if (!ResourceTable.TryGetName(id, out var kind, out var name, out var framework) || (kind != "drawable" && kind != "mipmap" && kind != "color"))
                throw new NotFoundException($"Resource ID #0x{id:x}");
            if (kind == "color")
                return new ColorDrawable(new Android.Graphics.Color(GetColor(id)));
            foreach (var ext in new[] { ".png", ".jpg", ".gif", ".webp", ".9.png" })
            {
                using var stream = ResourceTable.Open(kind, name, ext);
                if (stream != null)
                    return new BitmapDrawable(this, Android.Graphics.BitmapFactory.DecodeStream(stream)) { ResourceId = id };
            }

            // An XML drawable is not inflated here: a vector, shape or selector gives a plain
            // Drawable that knows only its id, where Android builds the matching drawable type.
            if (framework || ResourceTable.Open(kind, name) != null)
                return new Drawable { ResourceId = id };
            throw new NotFoundException($"Drawable {kind}/{name} with resource ID #0x{id:x}");
        }

        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>The id of a resource by name, e.g. GetIdentifier("ic_doc", "drawable", packageName); 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            var framework = defPackage == "android";
            if (ResourceTable.TryParseReference(name.StartsWith("@", StringComparison.Ordinal) ? name : "@" + name, out var kind, out var entry, out var fw) && name.Contains('/'))
                return ResourceTable.GetId(kind, entry, fw || framework);
            return ResourceTable.GetId(defType, name, framework);
        }

        public string GetResourceEntryName(int id) => Name(id).name;

        public string GetResourceTypeName(int id) => Name(id).kind;

        public string GetResourceName(int id)
        {
            var (kind, name, framework) = Name(id);
            return (framework ? "android" : Android.App.HostDevice.PackageName) + ":" + kind + "/" + name;
        }

        public Theme NewTheme() => new Theme();

        public TypedArray ObtainAttributes(IAttributeSet set, int[] attrs) => new TypedArray(this, set, attrs, null);

        private static (string kind, string name, bool framework) Name(int id) =>
            ResourceTable.TryGetName(id, out var kind, out var name, out var framework) ? (kind, name, framework) : throw new NotFoundException($"Unable to find resource ID #0x{id:x}");

        private static string Value(int id, string kind)
        {
            var element = ResourceTable.GetValueElement(id, kind);
            return ResourceTable.Resolve(element.Value.Trim()) ?? throw new NotFoundException($"Resource ID #0x{id:x} has no value");
        }

        internal static string Unescape(string text)
        {
            if (text == null || text.IndexOf('\\') < 0 && text.IndexOf('"') < 0)
                return text;
            var sb = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '"')
                    continue;
                if (c == '\\' && i + 1 < text.Length)
                {
                    c = text[++i];
                    sb.Append(c switch { 'n' => '\n', 't' => '\t', _ => c });
                    continue;
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>Java's String.format for the common %s %d %1$s forms.</summary>
        internal static string JavaFormat(string format, object[] args)
        {
            var sb = new StringBuilder();
            var next = 0;
            for (var i = 0; i < format.Length; i++)
            {
                if (format[i] != '%' || i + 1 >= format.Length)
                {
                    sb.Append(format[i]);
                    continue;
                }

                var j = i + 1;
                if (format[j] == '%')
                {
                    sb.Append('%');
                    i = j;
                    continue;
                }

                var index = next;
                var start = j;
                while (j < format.Length && char.IsDigit(format[j]))
                    j++;
                if (j < format.Length && format[j] == '$')
                {
                    index = int.Parse(format.Substring(start, j - start), CultureInfo.InvariantCulture) - 1;
                    j++;
                }
                else
                {
                    j = start;
                    next++;
                }

                // Flags, width and precision are skipped and the conversion letter is ignored, so
                // each specifier prints its argument with Convert.ToString in the current culture:
                // "%.2f" of 3.14159 gives "3.14159", "%n" takes an argument instead of giving a
                // line break, and a missing argument gives an empty string where Java throws.
                while (j < format.Length && !char.IsLetter(format[j]))
                    j++;
                sb.Append(Convert.ToString(index < args.Length ? args[index] : null, CultureInfo.CurrentCulture));
                i = j;
            }

            return sb.ToString();
        }

        public class Theme : Java.Lang.Object
        {
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(System, null, attrs, null);
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
