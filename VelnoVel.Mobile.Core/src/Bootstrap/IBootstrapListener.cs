/*
 * Callback contract through which bootstrapping reports integer progress values and a final
 * boolean outcome.
 */
namespace VelnoVel.Mobile.Core.Bootstrap
{
    public interface IBootstrapListener
    {
        void OnComplete(bool result);
        void OnProgressUpdate(int value);
    }
}
