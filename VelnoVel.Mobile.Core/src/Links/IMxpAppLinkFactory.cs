/*
 * Builds an IMxpAppLink from an untyped URL object.
 */
namespace VelnoVel.Mobile.Core.Links
{
    public interface IMxpAppLinkFactory
    {
        IMxpAppLink CreateLink(object url);
    }
}
