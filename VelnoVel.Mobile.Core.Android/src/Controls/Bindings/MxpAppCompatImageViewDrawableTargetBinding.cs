/*
 * One-way MvvmCross binding registered as "DrawableId" that sets an AppCompatImageView's image
 * from an integer resource id supplied by the view model.
 */
using AndroidX.AppCompat.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	public class MxpAppCompatImageViewDrawableTargetBinding : MvxAndroidTargetBinding
	{
		public MxpAppCompatImageViewDrawableTargetBinding(AppCompatImageView imageView) : base(imageView) { }

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
		public override Type TargetType => typeof(int);
		protected override void SetValueImpl(object target, object value)
		{
			AppCompatImageView v = (AppCompatImageView)target;
			// A value that is not an int, null included, logs a warning and clears the image; an
			// int goes straight to SetImageResource without checking that it names a drawable.
			if(!(value is int))
			{
				Mxp.Logger.Warn("Mvx: Value was not a valid Drawable");
				v.SetImageDrawable(null);
				return;
			}

			int drawableId = (int)value;
			v.SetImageResource(drawableId);
		}

		public static void Register(MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<AppCompatImageView>(
				"DrawableId",
				imageView => new MxpAppCompatImageViewDrawableTargetBinding(imageView));
		}
	}
}
