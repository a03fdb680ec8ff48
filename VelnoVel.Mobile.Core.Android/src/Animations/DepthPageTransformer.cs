using Android.Views;
using AndroidX.ViewPager.Widget;
using System;

namespace VelnoVel.Mobile.Core.Animations
{
	public class DepthPageTransformer : Java.Lang.Object, ViewPager.IPageTransformer
	{
		private static float MIN_SCALE = 0.75f;

		/// <summary>
		/// position is the page's offset from the centre in page widths: 0 is centred, -1 is one
		/// page left and 1 is one page right.
		/// </summary>
		public void TransformPage(Android.Views.View view, float position)
		{
			int pageWidth = view.Width;

			if (position < -1f)
			{ // [-Infinity,-1)
			  // This page is way off-screen to the left.
				view.Alpha = 0f;
			}
			else if (position <= 0f)
			{ // [-1,0]
			  // Use the default slide transition when moving to the left page
				view.Alpha = 1f;
				// Resets what the (0,1] branch set, because the same view passes through both
				// ranges while swiping.
				view.TranslationX = 0f;
				view.ScaleX = 1f;
				view.ScaleY = 1f;
			}
			else if (position <= 1f)
			{ // (0,1]
			  // Fade the page out.
				view.Alpha = 1f - position;

				// Counteract the default slide transition
				view.TranslationX = pageWidth * -position;

				// Scale the page down (between MIN_SCALE and 1)
				float scaleFactor = MIN_SCALE + (1f - MIN_SCALE) * (1f - Math.Abs(position));
				// At position 0.5 the alpha is 0.5 and TranslationX is -0.5 × width, which holds
				// the page in place. The scale is 0.75 + 0.25 × 0.5 = 0.875.
				view.ScaleX = scaleFactor;
				view.ScaleY = scaleFactor;
			}
			else
			{ // (1,+Infinity]
			  // This page is way off-screen to the right.
				view.Alpha = 0f;
			}
		}
	}
}
