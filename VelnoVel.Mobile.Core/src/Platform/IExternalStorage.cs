/*
 * Exposes the shared downloads, movies, music and pictures folders as IFolder instances.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public interface IExternalStorage
    {
        IFolder Downloads { get; }
        IFolder Movies { get; }
        IFolder Music { get; }
        IFolder Pictures { get; }
    }
}
