/*
 * Describes the optional action button on a snack: the callback to run, its label, and a colour
 * that stays null unless set.
 */
using System;

namespace VelnoVel.Mobile.Core.Notifications.Snacks
{
    public class SnackCommand
    {
        public SnackCommand()
        {
            
        }
        public SnackCommand(Action actionButton, string actionButtonText)
        {
            ActionButton = actionButton;
            ActionButtonText = actionButtonText;
        }

        public Action ActionButton { get; set; }

        public string ActionButtonText { get; set; }

        public int? ActionButtonTextColor { get; set; }
    }
}
