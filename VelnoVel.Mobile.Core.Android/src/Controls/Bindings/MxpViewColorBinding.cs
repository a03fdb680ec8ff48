using Android.Graphics;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	/// <summary>
	/// Binding class for color bindings on a <see cref="View"/>.
	/// </summary>
	public abstract class MxpViewColorBinding : MvxAndroidTargetBinding
	{
		protected MxpViewColorBinding(View view) : base(view) { }

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		/// <summary>
		/// Colours flow one way only, from the view model to the view, as Android.Graphics.Color
		/// values.
		/// </summary>
		public override Type TargetType => typeof(Color);

		protected View TextView => (View)Target;
	}
}
