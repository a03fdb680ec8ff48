/*
 * Initializes the app, optionally reporting progress and completion to a bootstrap listener.
 */
namespace VelnoVel.Mobile.Core
{
    using Bootstrap;

    public interface IMxpBootstrapper
	{
		void Initialize(IBootstrapListener listener = null);
	}
}
