/*
 * Names where a badge can sit; TopRight holds 0, so it is the enum's default value.
 */
namespace VelnoVel.Mobile.Core.Controls
{
	public enum BadgePosition
	{
		TopLeft = 1,
		TopRight = 0,
		CenterLeft = 2,
		CenterRight = 3,
		Center = 4,
		BottomRight = 5,
		BottomLeft = 6
	}
}
