/*
 * Group that tracks its selected item alongside a graphics slider.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpSelectableGroup
    {
        IMxpSelectableItem SelectedItem { get; set; }
        IMxpGraphicsSlider Slider { get; set; }
    }
}
