namespace VelnoVel.Mobile.Core.Plugins
{
    /// <summary>
    /// Marks the settings object handed to a plugin's Configure.
    /// </summary>
    public interface IMxpPluginConfiguration
    {
    }
}
