/*
 * Holds the title and the list of option labels for a prompt in which the user picks one entry;
 * the list is stored as it was given.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    public class SingleOptionPrompt : ISingleOptionPrompt
    {
        public SingleOptionPrompt(string title, List<string> options)
        {
            Title = title;
            Options = options;
        }

        /// <inheritdoc />
        public List<string> Options { get; private set; }

        /// <inheritdoc />
        public string Title { get; private set; }
    }
}
