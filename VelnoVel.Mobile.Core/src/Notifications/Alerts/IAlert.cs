using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    /// <summary>
    /// A message with an optional title and one button.
    /// </summary>
    public interface IAlert : INotification
    {
        string Title { get; }

        string PositiveButtonText { get; }
    }

    /// <summary>
    /// A titled list of options of which the user picks one.
    /// </summary>
    public interface ISingleOptionPrompt
    {
        string Title { get; }

        List<string> Options { get; }
    }

    public interface ISingleOptionPromptPresenter
    {
        Task<SingleOptionPromptResult> ShowAsync(ISingleOptionPrompt prompt);
    }
}
