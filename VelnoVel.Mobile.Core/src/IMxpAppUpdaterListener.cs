/*
 * Callback receiving the updater when an app update happens.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IMxpAppUpdaterListener
    {
        void OnUpdateApp(IMxpAppUpdater updater);
    }
}
