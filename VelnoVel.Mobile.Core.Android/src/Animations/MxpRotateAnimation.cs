/*
 * Implements IMxpAnimate as a one-shot flip of a view around its horizontal axis, lasting 500 ms
 * with a bouncing finish and no repeat.
 */
using System.Collections.Generic;
using Android.Animation;
using Android.Views;
using Android.Views.Animations;
using VelnoVel.Mobile.Core.Controls;

namespace VelnoVel.Mobile.Core.Animations
{
	public class MxpRotateAnimation : IMxpAnimate
	{
		public void Animate(View viewToAnimate, Dictionary<string, object> parameters)
		{
			// Toggles the target: any positive RotationX (for example 180) goes back to 0, while 0
			// or a negative value goes to 180.
			var angle = viewToAnimate.RotationX > 0.0f ? 0 : 180;
			PropertyValuesHolder rotationX = PropertyValuesHolder.OfFloat("RotationX", angle);

			var objectAnimator = ObjectAnimator.OfPropertyValuesHolder(viewToAnimate, rotationX);
			objectAnimator.RepeatCount = 0;
			objectAnimator.SetDuration(500);
			objectAnimator.SetInterpolator(new BounceInterpolator());
			objectAnimator.Start();
		}
	}
}
