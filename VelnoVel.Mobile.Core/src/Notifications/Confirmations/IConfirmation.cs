using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    /// <summary>
    /// A question with positive, negative and optional neutral buttons; Confirmed tells whether the positive one was
    /// chosen.
    /// </summary>
    public interface IConfirmation
    {
        bool Confirmed { get; set; }

        string Message { get; }

        string Title { get; }

        string PositiveButtonText { get; }

        string NeutralButtonText { get; }

        string NegativeButtonText { get; }
    }

    /// <summary>
    /// Shows the confirmation and returns it with the user's answer.
    /// </summary>
    public interface IConfirmationPresenter<T> where T : IConfirmation
    {
        Task<T> ShowAsync(T confirmation);
    }

    /// <summary>
    /// Which of three buttons the user chose.
    /// </summary>
    public enum ConfirmThreeButtonsResponse
    {
        Yes,
        No,
        Cancel
    }
}
