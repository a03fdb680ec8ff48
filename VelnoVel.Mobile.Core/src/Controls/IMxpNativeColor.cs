/*
 * Converts a System.Drawing color into a platform color object, returned untyped as object.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    using System.Drawing;

    public interface IMxpNativeColor
	{
		object ToNative(Color color);
	}
}
