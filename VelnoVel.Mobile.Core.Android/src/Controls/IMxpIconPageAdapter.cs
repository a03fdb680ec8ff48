/*
 * Adapter that gives an icon resource id for each page index.
 */
namespace VelnoVel.Mobile.Core.Controls
{
	public interface IMxpIconPageAdapter
	{
		int GetIconResId(int index);
		int Count { get; }
	}
}
