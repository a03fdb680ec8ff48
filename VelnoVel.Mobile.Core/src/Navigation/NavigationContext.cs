/*
 * Wraps the parameter bundle handed to a navigation target; Empty and the parameterless
 * constructor each give a fresh empty bundle rather than a shared one.
 */
namespace VelnoVel.Mobile.Core.Navigation
{
    public class NavigationContext
    {
        public NavigationContext()
        {
            this.Parameters = new MxpBundle();
        }

        public NavigationContext(IMxpBundle bundle)
        {
            this.Parameters = bundle;
        }

        public IMxpBundle Parameters { get; private set; }

        public static NavigationContext Empty()
        {
            return new NavigationContext();
        }
    }
}
