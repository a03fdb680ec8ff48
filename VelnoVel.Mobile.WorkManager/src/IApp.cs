/*
 * Extends IMxpApp with property-change notification and with members that query, set per page, set
 * for all pages, or clear which help pages have been shown.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System.ComponentModel;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IApp : IMxpApp, INotifyPropertyChanged
    {
        bool HasShownHelpPage(HelpPage page);

        void MarkHelpPage(HelpPage page, bool shown);

        void MarkAllHelpPages(bool shown);

        void ClearHelpPagesShown();
    }
}
