using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Shows one help page. "HelpView" opens the general page; "HelpViewPage" passes the page and
    /// the mode as numbers. The pages are HTML files shipped with the app.
    /// </summary>
    public class HelpViewModel : MxpViewModel, IHelpViewModel
    {
        private const string HelpPagesLocation = "file:///android_asset/help/";

        private HelpPage _page;
        private HelpPageMode _pageMode;

        public HelpPage Page
        {
            get => _page;
            private set
            {
                if (SetProperty(ref _page, value))
                {
                    OnPropertyChanged(nameof(HtmlPage));
                }
            }
        }

        public HelpPageMode PageMode
        {
            get => _pageMode;
            private set => SetProperty(ref _pageMode, value);
        }

        /// <summary>
        /// The address of the page's file, e.g. ".../help/gettingstarted.html".
        /// </summary>
        public string HtmlPage => HelpPagesLocation + Page.ToString().ToLowerInvariant() + ".html";

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            Page = (HelpPage)parameters.Read("HelpPage", (int)HelpPage.Default);
            PageMode = (HelpPageMode)parameters.Read("HelpPageMode", (int)HelpPageMode.GeneralUse);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            Page = (HelpPage)state.Read("HelpPage", (int)Page);
            PageMode = (HelpPageMode)state.Read("HelpPageMode", (int)PageMode);
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("HelpPage", (int)Page);
            state.Write("HelpPageMode", (int)PageMode);
        }
    }
}
