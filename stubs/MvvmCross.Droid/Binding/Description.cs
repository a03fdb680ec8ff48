// Stands in for MvvmCross 6 (Android binding): binding modes and attributes, and the parser of binding texts
// ("Text Name; Click SaveCommand; Visibility IsBusy, Converter=Visibility, ConverterParameter=x, FallbackValue=y, Mode=TwoWay",
// with source paths such as "WorkOrder.Items[0].Code" or "." and combiner calls such as "Format('{0} {1}', A, B)").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    /// <summary>
    /// What a binding says: the target property or event, where its value comes from and how it is converted.
    /// </summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        public MvxSourceStepDescription Source { get; set; }

        public string Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object FallbackValue { get; set; }

        public MvxBindingMode Mode { get; set; }

        public override string ToString() => TargetName + " " + Source;
    }

    /// <summary>
    /// A source expression: a path (Path), a constant (Literal) or a combiner over inner expressions (CombinerName).
    /// </summary>
    public class MvxSourceStepDescription
    {
        public string Path { get; set; }

        public object Literal { get; set; }

        public bool IsLiteral { get; set; }

        public string CombinerName { get; set; }

        public IList<MvxSourceStepDescription> InnerSteps { get; set; }

        public override string ToString() =>
            CombinerName != null ? CombinerName + "(" + string.Join(", ", InnerSteps) + ")" : IsLiteral ? "'" + Literal + "'" : Path;
    }

    public static class MvxBindingParser
    {
        /// <summary>
        /// Parses "Target Source, Key=Value; Target2 ..." into binding descriptions. Throws FormatException on bad text.
        /// </summary>
        public static IList<MvxBindingDescription> ParseBindings(string text)
        {
            var result = new List<MvxBindingDescription>();
            foreach (var part in SplitTopLevel(text ?? string.Empty, ';'))
            {
                var trimmed = part.Trim();
                if (trimmed.Length > 0)
                    result.Add(ParseBinding(trimmed));
            }

            return result;
        }

        /// <summary>
        /// Parses one binding; its text starts with the target name.
        /// </summary>
        public static MvxBindingDescription ParseBinding(string text)
        {
            var index = 0;
            while (index < text.Length && (char.IsLetterOrDigit(text[index]) || text[index] == '_' || text[index] == '.'))
                index++;
            var description = new MvxBindingDescription { TargetName = text.Substring(0, index) };
            if (description.TargetName.Length == 0)
                throw new FormatException("Binding '" + text + "' has no target name");

            var parts = SplitTopLevel(text.Substring(index), ',');
            for (var i = 0; i < parts.Count; i++)
            {
                var part = parts[i].Trim();
                var equals = TopLevelEquals(part);
                if (i == 0 && equals < 0)
                {
                    description.Source = ParseSource(part);
                    continue;
                }

                if (equals < 0)
                    throw new FormatException("Expected Key=Value in binding '" + text + "'");
                var key = part.Substring(0, equals).Trim();
                var value = part.Substring(equals + 1).Trim();
                switch (key)
                {
                    case "Converter":
                        description.Converter = value;
                        break;
                    case "ConverterParameter":
                        description.ConverterParameter = ParseLiteralOrWord(value);
                        break;
                    case "FallbackValue":
                        description.FallbackValue = ParseLiteralOrWord(value);
                        break;
                    case "Mode":
                        description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
                        break;
                    // Any other key throws FormatException here, including CommandParameter and
                    // Path, which MvvmCross's parser accepts.
                    default:
                        throw new FormatException("Unknown binding key '" + key + "' in '" + text + "'");
                }
            }

            description.Source ??= new MvxSourceStepDescription { Path = string.Empty };
            return description;
        }

        /// <summary>
        /// Parses a source expression: a quoted string, a number, true/false/null, Name(args) or a property path.
        /// </summary>
        public static MvxSourceStepDescription ParseSource(string text)
        {
            text = text.Trim();
            if (TryParseLiteral(text, out var literal))
                return new MvxSourceStepDescription { IsLiteral = true, Literal = literal };

            var open = text.IndexOf('(');
            if (open > 0 && text.EndsWith(")", StringComparison.Ordinal) && IsIdentifier(text.Substring(0, open)))
            {
                var inner = new List<MvxSourceStepDescription>();
                foreach (var argument in SplitTopLevel(text.Substring(open + 1, text.Length - open - 2), ','))
                {
                    if (argument.Trim().Length > 0)
                        inner.Add(ParseSource(argument));
                }

                return new MvxSourceStepDescription { CombinerName = text.Substring(0, open).Trim(), InnerSteps = inner };
            }

            return new MvxSourceStepDescription { Path = text == "." ? string.Empty : text };
        }

        private static object ParseLiteralOrWord(string text) => TryParseLiteral(text, out var literal) ? literal : text;

        private static bool TryParseLiteral(string text, out object value)
        {
            value = null;
            if (text.Length >= 2 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
            {
                var builder = new StringBuilder();
                for (var i = 1; i < text.Length - 1; i++)
                {
                    if (text[i] == '\\' && i + 1 < text.Length - 1)
                        i++;
                    builder.Append(text[i]);
                }

                value = builder.ToString();
                return true;
            }

            switch (text)
            {
                case "true":
                    value = true;
                    return true;
                case "false":
                    value = false;
                    return true;
                case "null":
                    return true;
            }

            if (text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '-'))
            {
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole))
                {
                    value = whole >= int.MinValue && whole <= int.MaxValue ? (object)(int)whole : whole;
                    return true;
                }

                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
                {
                    value = real;
                    return true;
                }
            }

            return false;
        }

        private static bool IsIdentifier(string text)
        {
            text = text.Trim();
            if (text.Length == 0 || !(char.IsLetter(text[0]) || text[0] == '_'))
                return false;
            foreach (var c in text)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return false;
            }

            return true;
        }

        private static int TopLevelEquals(string text)
        {
            var depth = 0;
            char quote = '\0';
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0')
                {
                    if (c == '\\')
                        i++;
                    else if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '(' || c == '[')
                    depth++;
                else if (c == ')' || c == ']')
                    depth--;
                else if (c == '=' && depth == 0)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Splits at the separator outside quotes, brackets and parentheses.
        /// </summary>
        internal static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            var depth = 0;
            char quote = '\0';
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0')
                {
                    if (c == '\\')
                        i++;
                    else if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '(' || c == '[')
                    depth++;
                else if (c == ')' || c == ']')
                    depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            parts.Add(text.Substring(start));
            return parts;
        }
    }
}

namespace MvvmCross.Binding.Attributes
{
    /// <summary>
    /// A target property so marked is set to null when its binding is cleared, so the view lets go of the source.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MvxSetToNullAfterBindingAttribute : Attribute
    {
    }
}
