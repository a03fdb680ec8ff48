namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Creates a work order document from a shared document and opens it.
    /// </summary>
    public interface ICreateAndLaunchWorkOrderDocumentCommand : IApplicationCommand<CreateWorkOrderDocumentCommandContext, CreateWorkOrderDocumentCommandResult>
    {
    }
}
