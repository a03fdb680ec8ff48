/*
 * Compression quality passed to IBitmap.Save, with explicit numeric values from 0 up to 100.
 */
namespace VelnoVel.Mobile.Core.Graphics
{
	public enum ImageQuality
	{
        NotApplicable = 0,
        Low = 50,
        Medium = 75,
        High = 90,
        Best = 100
    }
}
