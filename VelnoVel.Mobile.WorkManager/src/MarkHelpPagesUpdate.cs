/*
 * A one-off update step that runs on an update launch from a version older than Version. It marks
 * either one help page or all help pages as shown or not shown. CanExecute gates Execute, which
 * casts the app to IApp.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager
{
    public class MarkHelpPagesUpdate : IMxpAppUpdate
    {
        public MarkHelpPagesUpdate(VersionNumbers version, HelpPage? helpPage, bool shown)
        {
            Version = version;
            HelpPage = helpPage;
            Shown = shown;
        }

        private VersionNumbers Version { get; }

        private HelpPage? HelpPage { get; }

        private bool Shown { get; }

        public bool CanExecute(IMxpApp app, VersionNumbers oldVersion, VersionNumbers newVersion)
        {
            return app.IsUpdateLaunch && oldVersion < Version;
        }

        public void Execute(IMxpApp app, VersionNumbers oldVersion, VersionNumbers newVersion)
        {
            var workManagerApp = (IApp)app;
            // A null HelpPage means the Shown flag applies to every help page.
            if (HelpPage == null)
            {
                workManagerApp.MarkAllHelpPages(Shown);
            }
            else
            {
                workManagerApp.MarkHelpPage(HelpPage.Value, Shown);
            }
        }
    }
}
