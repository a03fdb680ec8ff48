/*
 * Settings key-value store that adds an explicit Save on top of IKeyValueStore.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public interface ISettingsStore: IKeyValueStore
    {
        void Save();
    }
}
