/*
 * Runs bootstrapping with or without UI setup, returning success as a bool.
 */
namespace VelnoVel.Mobile.Core
{
    using Bootstrap;

    public interface IMxpBootstrapperLoader
    {
        bool Initialize(bool initUI, IBootstrapListener listener = null);
    }
}
