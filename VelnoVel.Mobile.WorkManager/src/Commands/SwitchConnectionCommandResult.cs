/*
 * Returns the user profile connection from a connection switch, with the base result built through
 * its parameterless constructor.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using Models;

    public class SwitchConnectionCommandResult : ApplicationCommandResult
    {
        public SwitchConnectionCommandResult(UserProfileConnection userProfileConnection)
        {
            UserProfileConnection = userProfileConnection;
        }

        public UserProfileConnection UserProfileConnection { get; }
    }
}
