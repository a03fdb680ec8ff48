/*
 * Turns a NavigationRequest into text and back; ReadRequest takes text of the kind WriteRequest
 * produces.
 */
namespace VelnoVel.Mobile.Core.Navigation
{
    public interface INavigationSerializer
    {
        string WriteRequest(NavigationRequest request);
        NavigationRequest ReadRequest(string text);
    }
}
