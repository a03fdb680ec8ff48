/*
 * Plugin contract that receives its configuration through Configure and does its loading in Load.
 */
namespace VelnoVel.Mobile.Core.Plugins
{
    public interface IMxpPlugin
    {
        void Configure(IMxpPluginConfiguration configuration);
        void Load();
    }
}
