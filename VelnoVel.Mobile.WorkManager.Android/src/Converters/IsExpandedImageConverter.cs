/*
 * Gives IsExpandedImageConverterBase a drawable id: the expand-less arrow when expanded, and the
 * expand-more arrow when collapsed.
 */
namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class IsExpandedImageConverter : IsExpandedImageConverterBase<int>
    {
        protected override int GetExpandedImage(bool isExpanded)
        {
            return isExpanded ? Resource.Drawable.ic_expand_less : Resource.Drawable.ic_expand_more;
        }
    }
}
