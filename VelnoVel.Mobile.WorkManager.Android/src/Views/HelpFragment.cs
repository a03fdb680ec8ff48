/*
 * Shows the help page from the view model in a WebView under a localized action bar title, with
 * DOM storage and JavaScript enabled.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.HelpFragment")]
    public class HelpFragment : MxpFragment<HelpViewModel>
    {
        private WebView _webView;

        public HelpFragment()
        {
        }

        public HelpFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = BindingInflate(Resource.Layout.help_fragment, inflater, container, false);
            SupportActionBar.Title = AppResources.PageHelp;

            _webView = view.FindViewById<WebView>(Resource.Id.web_view);
            // Page navigation events go to GooglePlayWebViewClient rather than the default client.
            _webView.SetWebViewClient(new GooglePlayWebViewClient());

            // HtmlPage is passed to LoadUrl, so it must hold something LoadUrl accepts, such as a
            // URL, and not raw markup.
            var html = ViewModel.HtmlPage;
            _webView.LoadUrl(html);

            // These settings are applied after the LoadUrl call.
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.JavaScriptEnabled = true;

            return view;
        }
    }
}
