using VelnoVel.Core;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public interface IApplicationCommandResult
    {
        /// <summary>
        /// Outcomes of an application command
        /// </summary>
        Notification Notification { get; set; }

        /// <summary>
        /// Does the command end up as valid ?
        /// </summary>
        bool IsValid();
    }

    /// <summary>
    /// TIn is contravariant, so a command taking a base context also accepts derived contexts.
    /// </summary>
    public interface IApplicationCommand<in TIn, TOut> where TIn : class where TOut: IApplicationCommandResult
    {
        Task<TOut> ExecuteAsync(TIn context);
    }
}
