namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Asks the user for a preconfigured or typed reason.
    /// </summary>
    public interface ILookupPreconfiguredReasonsCommand : IApplicationCommand<LookupReasonCommandContext, LookupReasonCommandResult>
    {
    }
}
