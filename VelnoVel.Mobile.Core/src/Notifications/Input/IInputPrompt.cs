using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Input
{
    /// <summary>
    /// A request for text; Confirmed and Text carry the user's answer.
    /// </summary>
    public interface IInputPrompt
    {
        bool Confirmed { get; set; }

        string Message { get; }

        string Title { get; }

        string Text { get; set; }
    }

    /// <summary>
    /// Shows the prompt and returns it with the user's answer.
    /// </summary>
    public interface IInputPromptPresenter<T> where T : IInputPrompt
    {
        Task<T> ShowAsync(T inputPrompt);
    }
}
