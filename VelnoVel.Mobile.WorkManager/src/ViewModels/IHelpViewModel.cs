/*
 * Read-only contract for a help view, exposing the page, its mode and its HTML.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IHelpViewModel
    {
        HelpPage Page { get; }
        HelpPageMode PageMode { get; }
        string HtmlPage { get; }
    }
}
