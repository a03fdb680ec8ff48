using Android.Views;
using AndroidX.ViewPager.Widget;
using System;

namespace VelnoVel.Mobile.Core.Animations
{
	public class ZoomOutPageTransformer : Java.Lang.Object, ViewPager.IPageTransformer
	{
		private const float MIN_ALPHA = 0.5f;
		private const float MIN_SCALE = 0.85f;
		public void TransformPage(Android.Views.View view, float position)
		{
			int pageWidth = view.Width;
			int pageHeight = view.Height;

			if (position < -1)
			{ // [-Infinity,-1)
			  // This page is way off-screen to the left.
				view.Alpha = 0;
			}
			else if (position <= 1)
			{ // [-1,1]

				// Modify the default slide transition to shrink the page as well
				float scaleFactor = Math.Max(MIN_SCALE, 1 - Math.Abs(position));
				// At position 0.1 the scale is max(0.85, 0.9) = 0.9. Any offset of 0.15 or more
				// stays at 0.85.
				float vertMargin = pageHeight * (1 - scaleFactor) / 2;
				float horzMargin = pageWidth * (1 - scaleFactor) / 2;
				if (position < 0)
				{
					// The sign flips with the side of the page. With width 1080, height 1920 and
					// scale 0.9, the shift is 54 − 96/2 = 6.
					view.TranslationX = horzMargin - vertMargin / 2;
				}
				else {
					view.TranslationX = -horzMargin + vertMargin / 2;
				}

				// Scale the page down (between MIN_SCALE and 1)
				view.ScaleX = scaleFactor;
				// Alpha maps scale 0.85..1 onto 0.5..1. A scale of 0.9 gives 0.5 + (0.05 / 0.15) ×
				// 0.5 ≈ 0.67.
				view.ScaleY = scaleFactor;

				// Fade the page relative to its size.
				view.Alpha = (MIN_ALPHA +
						(((scaleFactor - MIN_SCALE) /
								(1 - MIN_SCALE)) * (1 - MIN_ALPHA)));

			}
			else { // (1,+Infinity]
			  // This page is way off-screen to the right.
				view.Alpha = 0;
			}
		}
	}
}
