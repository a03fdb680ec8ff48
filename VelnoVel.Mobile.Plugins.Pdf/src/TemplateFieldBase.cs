/*
 * Holds template field data, set by subclass constructors, and turns Value into a boolean or
 * display text.
 */
using System;
using System.Globalization;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public abstract class TemplateFieldBase : ITemplateField
    {
        public string Input { get; set; }
        public string Output { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }

        public bool GetBoolValue(bool defaultValue = false)
        {
            // Only a boxed bool counts; a string such as "true" or a null Value gives
            // defaultValue.
            var boolValue = Value as bool?;

            return boolValue ?? defaultValue;
        }

        public string GetTextValue()
        {
            string textValue = null;
            // A null Value yields null, not an empty string.
            if (Value != null)
            {
                var datetimeValue = Value as DateTime?;

                if (datetimeValue is DateTime)
                {
                    // DateTime values become local time in an invariant day, short month,
                    // four-digit year and 24-hour time format; every other value uses its own
                    // ToString.
                    textValue = datetimeValue.Value.ToLocalTime().ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture);
                }
                else
                {
                    textValue = Value == null ? "" : Value.ToString();
                }
            }

            return textValue;
        }
    }
}
