using System.Drawing;

namespace VelnoVel.Mobile.WorkManager.Theme
{
    /// <summary>
    /// A theming interface to apply app theming for Work Manager
    /// NOTE: this is platform specific so exists implemented natively
    /// </summary>
    public interface IAppTheme
    {
        /// <summary>
        /// Maps a stress level to a colour for display.
        /// </summary>
        Color ColorFromStressLevel(int stressLevel);

        /// <summary>
        /// Converts a shared <see cref="System.Drawing.Color"/> to a platform specific
        /// color definition.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        object ToNativeColor(Color color);

    }
}
