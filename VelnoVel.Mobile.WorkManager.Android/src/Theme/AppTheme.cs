using Android.App;
using AndroidX.Core.Content;
using VelnoVel.Mobile.Core.Controls;
using System.Drawing;

namespace VelnoVel.Mobile.WorkManager.Theme
{
    /// <summary>
    /// The app theme on Android: shared colours become Android colours.
    /// </summary>
    public class AppTheme : AppThemeBase
    {
        public static AppTheme Instance { get; } = new AppTheme();

        /// <summary>
        /// A colour resource of the application as an Android colour.
        /// </summary>
        public static Android.Graphics.Color ColorFromResource(int colorResourceId)
        {
            return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, colorResourceId));
        }

        public override object ToNativeColor(Color color)
        {
            return color.ToNativeColor();
        }
    }
}
