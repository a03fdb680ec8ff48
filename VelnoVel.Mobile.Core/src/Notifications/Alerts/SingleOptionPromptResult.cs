namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    /// <summary>
    /// Result from single select prompt
    /// </summary>
    public class SingleOptionPromptResult
    {
        /// <summary>
        /// Index may be null, for example when cancelled.
        /// </summary>
        public SingleOptionPromptResult(int? index, bool cancelled = false)
        {
            Index = index;
            Cancelled = cancelled;
        }

        /// <summary>
        /// Gets a value indicating whether the user cancelled the request to select a value
        /// </summary>
        public bool Cancelled { get; private set; }
        /// <summary>
        /// Gets the index of the selected option
        /// </summary>
        public int? Index { get; private set; }
    }
}
