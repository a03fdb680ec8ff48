/*
 * Bootstrapper for full apps, adding a UI initialization step to Initialize.
 */
namespace VelnoVel.Mobile.Core
{
    public interface IMxpAppBootstrapper : IMxpBootstrapper
    {
        void InitializeUI();
    }
}
