/*
 * A named feature flag whose enabled state can be changed after creation.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IFeatureToggle
    {
        string Name { get; }
        bool Enabled { get; set; }
    }
}
