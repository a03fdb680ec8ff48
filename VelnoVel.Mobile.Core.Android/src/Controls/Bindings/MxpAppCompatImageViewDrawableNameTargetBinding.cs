/*
 * One-way MvvmCross binding registered as "DrawableName" on AppCompatImageView. It takes a
 * drawable resource name as a string, looks it up in the application package, and shows that
 * drawable.
 */
using AndroidX.AppCompat.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	public class MxpAppCompatImageViewDrawableNameTargetBinding : MvxAndroidTargetBinding
	{
		public MxpAppCompatImageViewDrawableNameTargetBinding(AppCompatImageView imageView) : base(imageView) { }

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
		public override Type TargetType => typeof(string);
		protected override void SetValueImpl(object target, object value)
		{
			AppCompatImageView v = (AppCompatImageView)target;
			// Anything that is not a string, null included, clears the image with a null drawable
			// and logs a warning.
			if(!(value is string))
			{
				Mxp.Logger.Warn("Mvx: Value '{0}' could not be parsed as a valid string identifier", value);
				v.SetImageDrawable(null);
				return;
			}
			var resourceId = AndroidGlobals.ApplicationContext.Resources.GetIdentifier(
				(string)value, "drawable", AndroidGlobals.ApplicationContext.PackageName);
			// GetIdentifier yields 0 when the package has no drawable of that name, so the name is
			// logged and resource id 0 is passed to the view instead.
			if(resourceId == 0)
			{
				Mxp.Logger.Warn("Mvx: Value '{0}' was not a known drawable name", value);
				v.SetImageResource(0);
				return;
			}
			v.SetImageResource(resourceId);
		}

		public static void Register(MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<AppCompatImageView>(
				"DrawableName",
				imageView => new MxpAppCompatImageViewDrawableNameTargetBinding(imageView));
		}
	}
}
