/*
 * Selectable item with an IsSelected flag and a call to refresh its look.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpSelectableItem
    {
        bool IsSelected { get; set; }
        void UpdateSelectionUI();
    }
}
