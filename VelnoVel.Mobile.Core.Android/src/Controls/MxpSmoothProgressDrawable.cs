/*
 * Builds a drawable that only holds an interpolator. The Builder starts with an
 * accelerate-decelerate interpolator, lets callers replace it through Interpolator(), and Build()
 * hands the current choice to the private constructor.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views.Animations;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// The indeterminate drawable of the progress bars; it keeps the interpolator its animation runs with.
    /// </summary>
    public class MxpSmoothProgressDrawable : Drawable
    {
        private MxpSmoothProgressDrawable(IInterpolator interpolator)
        {
            Interpolator = interpolator;
        }

        public IInterpolator Interpolator { get; }

        public class Builder
        {
            private IInterpolator _interpolator;

            public Builder(Context context)
            {
                _interpolator = new AccelerateDecelerateInterpolator();
            }

            /// <summary>
            /// Returns the same builder so calls chain, e.g. new
            /// Builder(context).Interpolator(linear).Build().
            /// </summary>
            public Builder Interpolator(IInterpolator interpolator)
            {
                _interpolator = interpolator;
                return this;
            }

            public MxpSmoothProgressDrawable Build()
            {
                return new MxpSmoothProgressDrawable(_interpolator);
            }
        }
    }
}
