using System.Drawing;
using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    /// <summary>
    /// How the signature pad looks; the app sets the background to its theme's window colour.
    /// </summary>
    public class SignaturePadConfiguration : IMxpPluginConfiguration
    {
        public static readonly SignaturePadConfiguration Default = new SignaturePadConfiguration();

        public SignaturePadConfiguration()
        {
            BackgroundColor = Color.White;
        }

        public Color BackgroundColor { get; set; }
    }
}
