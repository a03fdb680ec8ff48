/*
 * Slider contract: a drawable graphic, in and out animations, and FocusOn for a given view.
 */
using Android.Graphics.Drawables;
using Android.Views;

namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpGraphicsSlider
    {
        Drawable Graphic { get; set; }
        IMxpAnimate AnimateIn { get; set; }
        IMxpAnimate AnimateOut { get; set; }
        void FocusOn(View view);
    }
}
