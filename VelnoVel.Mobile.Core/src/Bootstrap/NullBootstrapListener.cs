namespace VelnoVel.Mobile.Core.Bootstrap
{
    /// <summary>
    /// Listener used when the caller passes none; it ignores progress and completion.
    /// </summary>
    public class NullBootstrapListener : IBootstrapListener
    {
        public void OnComplete(bool result)
        {
        }

        public void OnProgressUpdate(int value)
        {
        }
    }
}
