/*
 * Registers "TextColor" on TextView as a one-way binding from an Android Color, using the
 * MxpViewColorBinding base.
 */
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target.Construction;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	public class MxpTextViewTextColorBinding : MxpViewColorBinding
	{
		public MxpTextViewTextColorBinding(TextView textView) : base(textView) { }

		public static void Register(IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<TextView>(
				"TextColor",
				tv => new MxpTextViewTextColorBinding(tv));
		}

		protected override void SetValueImpl(object target, object value)
		{
			var tv = target as TextView;
			// A null target or a value that is not a Color changes nothing, so the text keeps its
			// previous color.
			if(tv != null && value is Color)
			{
				tv.SetTextColor((Color)value);
			}
		}
	}
}
