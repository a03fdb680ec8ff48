namespace VelnoVel.Mobile.Core.Plugins
{
    /// <summary>
    /// A platform plugin that brings views, bindings or value converters of its own.
    /// </summary>
    public interface IMxpVisualPlugin : IMxpPlugin
    {
    }

    /// <summary>
    /// A plugin loader with visual parts; ConfigureVisuals runs once the UI has been set up.
    /// </summary>
    public interface IMxpVisualPluginLoader : IMxpPluginLoader
    {
        void ConfigureVisuals();
    }
}
