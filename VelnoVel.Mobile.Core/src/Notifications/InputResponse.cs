/*
 * Result of a platform text-input dialog: whether OK was chosen, and the text entered.
 */
namespace VelnoVel.Mobile.Core.Notifications
{
    public class InputResponse
    {
        public bool Ok { get; set; }

        public string Text { get; set; }
    }
}
