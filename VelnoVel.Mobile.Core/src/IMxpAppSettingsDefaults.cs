/*
 * Fills a settings object with default values.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IMxpAppSettingsDefaults
    {
        void InsertDefaults(IMxpAppSettings settings);

    }

}
