namespace VelnoVel.Mobile.Core
{
    /// <summary>
    /// Marks a type that names a feature toggle; the type's full name is the toggle's name.
    /// </summary>
    public interface IFeature
    {
    }
}
