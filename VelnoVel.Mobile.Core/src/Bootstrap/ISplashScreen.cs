/*
 * Splash screen contract with a settable app name, version text and a flag for showing progress.
 */
namespace VelnoVel.Mobile.Core.Bootstrap
{
    public interface ISplashScreen
    {
        string AppName { get; set; }
        string AppVersion { get; set; }
        bool ShowProgress { get; set; }
    }
}
