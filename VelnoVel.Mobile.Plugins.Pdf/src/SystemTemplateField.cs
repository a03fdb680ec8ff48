/*
 * A field named once for both source and target, typed by the value's runtime type.
 */
using System;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public class SystemTemplateField : TemplateFieldBase
    {
        public SystemTemplateField(string output, object value)
        {
            Input = output;
            Output = output;
            // The value must be non-null, because GetType on a null reference throws.
            Type = value.GetType();
            Value = value;
        }
    }
}
