/*
 * Registry of feature flags, addressed by IFeature type or by name, supporting registration,
 * toggling and enabled checks.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IFeatures
    {
        void Add<T>(bool enabled) where T : IFeature;
        void Add(string name, bool enabled);
        void Add(IFeatureToggle toggle);
        void Toggle<T>(bool enabled) where T : IFeature;
        void Toggle(string name, bool enabled);
		bool IsEnabled<T>() where T : IFeature;
        bool IsEnabled(string name);
    }
}
