/*
 * Starts rating the app in a store, identified by its store ID.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IMxpAppReviewer
    {
        void RateApp(string appStoreId);
    }
}
