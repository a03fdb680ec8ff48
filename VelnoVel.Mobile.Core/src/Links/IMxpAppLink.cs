/*
 * An in-app link with a path that can test and handle a link object.
 */
namespace VelnoVel.Mobile.Core.Links
{
    public interface IMxpAppLink
    {
        string Path { get; }

        bool Matches(object link);
        bool Handle(object link);
    }
}
