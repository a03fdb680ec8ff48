/*
 * Names the help pages: default, recent changes, getting started and supported applications.
 */
using System.Net.Http.Headers;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum HelpPage
    {
        Default,
        RecentChanges,
        GettingStarted,
        SupportedApplications
    }
}
