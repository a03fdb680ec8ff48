namespace VelnoVel.Mobile.Core.Navigation
{
    /// <summary>
    /// Carries out navigation requests; a GoBackNavigationRequest closes the view with that key.
    /// </summary>
    public interface INavigationService
    {
        void Navigate(NavigationRequest request);
    }

    /// <summary>
    /// The navigation map: which view model and view a page name stands for.
    /// </summary>
    public interface INavigationMapper
    {
        /// <summary>
        /// Throws MxpException when the page name is mapped already.
        /// </summary>
        INavigationMapper AddMapping(NavigationMapEntry entry);

        INavigationMapper AddMapping<TViewModel, TView>(string pageName);

        /// <summary>
        /// Returns null for a page name that is not mapped.
        /// </summary>
        NavigationMapEntry ResolveMapping(string pageName);
    }
}
