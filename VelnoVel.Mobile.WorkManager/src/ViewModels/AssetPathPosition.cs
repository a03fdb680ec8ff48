/*
 * Marks where an entry sits in an asset path: first, in the middle, or last.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum AssetPathPosition
    {
        First,
        Middle,
        Last
    }
}
