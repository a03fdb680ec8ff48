/*
 * Maps a stress level to one of four display colors; each concrete theme supplies the conversion
 * to its platform's native color.
 */
using VelnoVel.Mobile.Core.Theme;
using System.Drawing;


namespace VelnoVel.Mobile.WorkManager.Theme
{
    public abstract class AppThemeBase : IAppTheme
    {
        public Color ColorFromStressLevel(int stressLevel)
        {
            // A level of 25 or below, zero and negatives included, keeps this default; each band
            // includes its upper bound, so 50 gives Lime400 and 51 gives Purple400.
            var color = Color.FromArgb(51, 181, 229);

            if (stressLevel > 25 && stressLevel <= 50)
            {
                color = ColorPalette.Lime400;
            }
            else if (stressLevel > 50 && stressLevel <= 75)
            {
                color = ColorPalette.Purple400;
            }
            else if (stressLevel > 75)
            {
                color = ColorPalette.Red400;
            }

            return color;
        }

        public abstract object ToNativeColor(Color color);
    }
}
