/*
 * Registers "BackgroundColor" on any View, taking an Android Color through the one-way
 * MxpViewColorBinding base.
 */
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding.Bindings.Target.Construction;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	public class MxpViewBackgroundColorBinding : MxpViewColorBinding
	{
		public MxpViewBackgroundColorBinding(View view) : base(view) { }

		public static void Register(IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<View>(
				"BackgroundColor",
				v => new MxpViewBackgroundColorBinding(v));
		}

		protected override void SetValueImpl(object target, object value)
		{
			var tv = target as View;
			// A null target or a value of another type changes nothing, leaving the current
			// background in place.
			if(tv != null && value is Color)
			{
				tv.SetBackgroundColor((Color)value);
			}
		}
	}
}
