/*
 * Maps each item to a view type, and each view type to a layout id.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpTemplateSelector 
    {
        int ItemTemplateId { get; set; }
        int GetItemLayoutId(int fromViewType);
        int GetItemViewType(object forItemObject);
    }
}
