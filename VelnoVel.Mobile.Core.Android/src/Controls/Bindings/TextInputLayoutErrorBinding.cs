/*
 * One-way "Error" binding for a Material TextInputLayout, turning a view-model string into the
 * layout's error message.
 */
using Android.Runtime;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using Google.Android.Material.TextField;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	[Register("velnovel.mobile.core.controls.bindings.TextInputLayoutErrorBinding")]
	public class TextInputLayoutErrorBinding : MvxAndroidTargetBinding
	{
		public TextInputLayoutErrorBinding(TextInputLayout inputLayout) : base(inputLayout) { }

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		public override Type TargetType => typeof(string);

		public static void Register(MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<TextInputLayout>(
				"Error",
				tv => new TextInputLayoutErrorBinding(tv));
		}

		protected override void SetValueImpl(object target, object value)
		{
			var textInputLayout = (TextInputLayout)target;

			// Any string, even an empty one, enables the error area and shows that text; null or a
			// non-string value disables the error and clears its text.
			if (value is string text)
			{
				textInputLayout.ErrorEnabled = true;
				textInputLayout.Error = text;
			}
			else
			{
				textInputLayout.ErrorEnabled = false;
				textInputLayout.Error = null;
			}
		}
	}
}
