/*
 * Declares asynchronous start, pause, resume, stop and submit; only StartAsync takes a
 * StartActionContext, and the others take an ActionContext.
 */
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IActionLauncher
    {
        Task PauseAsync(ActionContext context);

        Task ResumeAsync(ActionContext context);

        Task StartAsync(StartActionContext context);

        Task StopAsync(ActionContext context);

        Task SubmitAsync(ActionContext context);
    }
}
