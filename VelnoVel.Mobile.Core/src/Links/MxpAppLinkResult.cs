namespace VelnoVel.Mobile.Core.Links
{
    /// <summary>
    /// What came back from opening a link: the link and whether it was handled.
    /// </summary>
    public class MxpAppLinkResult
    {
        public MxpAppLinkResult(IMxpAppLink appLink, bool handled)
        {
            AppLink = appLink;
            Handled = handled;
        }

        public IMxpAppLink AppLink { get; }

        public bool Handled { get; }
    }
}
