/*
 * Starts the app with an optional argument object, which defaults to null.
 */
namespace VelnoVel.Mobile.Core
{
	public interface IMxpAppStart
	{
		void Start(object args = null);
	}
}
