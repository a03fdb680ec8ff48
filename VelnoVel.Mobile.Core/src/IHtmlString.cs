/*
 * Supplies a string form of an object intended as HTML markup.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IHtmlString
    {
        string ToHtmlString();
    }
}
