/*
 * Distinguishes indexes whose column values must be unique from those that allow duplicates.
 */
namespace VelnoVel.Mobile.Plugins.Storage
{
    public enum DbIndexStyle {
        Unique,
        NonUnique
    }
}
