using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Builds a readable message from the offline change log of a work order.
    /// </summary>
    public interface ICreateChangelogMessageCommand : IApplicationCommand<WorkOrder, CreateChangelogMessageCommandResult>
    {
    }
}
