/*
 * Shows a bound value in a text view, one way from the view model. Formattable values use the
 * current culture; anything else shows its plain text.
 */
using System;
using System.Globalization;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
    /// <summary>
    /// NumericSummary of a text view: a number shown in the current culture's format (no text for none).
    /// </summary>
    public class MxpNumericSummary : MvxAndroidTargetBinding
    {
        public MxpNumericSummary(TextView textView) : base(textView)
        {
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetType => typeof(object);

        public static void Register(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<TextView>(
                "NumericSummary",
                textView => new MxpNumericSummary(textView));
        }

        protected override void SetValueImpl(object target, object value)
        {
            ((TextView)target).Text = value is IFormattable number
                ? number.ToString(null, CultureInfo.CurrentCulture)
                : value?.ToString();
        }
    }
}
