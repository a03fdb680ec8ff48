/*
 * Loads the shared documents for the active user profile connection from the offline store, keeps
 * them in memory and publishes a copy filtered by the search text as the bound Documents
 * collection. The store is read on the first fetch, and again on any later fetch while the cached
 * list is still empty; other fetches reuse the cache. Launching a document opens its file, its web
 * link or, when it has both, whichever the user picks in a prompt. Any failure from the store, the
 * launcher or the browser is shown as an alert rather than thrown.
 */
using MvvmCross.Commands;
using Newtonsoft.Json;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class SharedDocumentsViewModel : MxpViewModel, ISharedDocumentsViewModel
    {
        private ObservableCollection<SharedDocument> _documents = null;
        /// <summary>
        /// Cache of the unfiltered store result. An empty list means not loaded, so a store that
        /// returns nothing is queried again on every fetch.
        /// </summary>
        private IList<SharedDocument> _originalDocuments = new List<SharedDocument>();
        private bool _searchOpen = false;
        private string _searchText;

        public SharedDocumentsViewModel(IOfflineStore offlineStore, IDocumentLauncher documentLauncher, IWebBrowserTask webBrowser)
        {
            OfflineStore = offlineStore;
            DocumentLauncher = documentLauncher;
            WebBrowser = webBrowser;

            FetchDocumentsCommand = new MvxAsyncCommand(FetchDocumentsAsync);
            LaunchDocumentCommand = new MvxAsyncCommand<SharedDocument>(async (document) => await LaunchDocument(document));
        }

        public IMvxAsyncCommand FetchDocumentsCommand { get; }

        public IMvxAsyncCommand<SharedDocument> LaunchDocumentCommand { get; }

        public bool SearchOpen 
        { 
            get => _searchOpen;
            set => SetProperty(ref _searchOpen, value);
        }

        /// <summary>
        /// Setting this does not refilter by itself; Documents changes only when
        /// FetchDocumentsAsync next runs.
        /// </summary>
        public string SearchText 
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value); 
            }
        }

        public ObservableCollection<SharedDocument> Documents
        {
            get => _documents;
            set => SetProperty(ref _documents, value);
        }

        public IOfflineStore OfflineStore { get; set; }

        private IDocumentLauncher DocumentLauncher { get; }

        private IWebBrowserTask WebBrowser { get; }

        public override async Task StartAsync()
        {
            await FetchDocumentsAsync();
        }

        protected int CurrentUserProfileConnectionId
        {
            // Needs an active connection whose Id has a value, since reading Value on an empty
            // nullable throws.
            get => Mxp.App.State().ActiveUserProfileConnection.Id.Value;
        }

        private async Task FetchDocumentsAsync()
        {
            if (_originalDocuments.Count == 0)
            {
                var results = new Notification();
                // Whatever the store returns is kept even when the notification reports problems;
                // those problems only raise a warning.
                _originalDocuments = await OfflineStore.Documents.FetchSharedDocumentsAsync(CurrentUserProfileConnectionId, string.Empty, results);

                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Warning);
                }
            }

            // A document stays if its Code, Description or Name matches the text; for example,
            // text that matches only the Name still keeps that document.
            IEnumerable<SharedDocument> list = !string.IsNullOrEmpty(SearchText)
                ? _originalDocuments.Where(x => x.Code.Match(SearchText) || x.Description.Match(SearchText) || x.Name.Match(SearchText))
                : _originalDocuments;

            // Each fetch assigns a new collection instead of editing the old one, so bindings get
            // a property change for the whole list.
            Documents = new ObservableCollection<SharedDocument>(list);
        }

        private async Task LaunchDocument(SharedDocument selectedDocument)
        {
            // A non-empty Name is taken to mean the document has a file to open.
            var hasFilePath = !string.IsNullOrEmpty(selectedDocument.Name);
            var hasUrl = !string.IsNullOrEmpty(selectedDocument.Url);

            if (hasFilePath && hasUrl)
            {
                var options = new List<string> { AppResources.ViewDocument, AppResources.ViewWebLink };
                var prompt = new Core.Notifications.Alerts.SingleOptionPrompt(AppResources.Open, options);
                var result = await NotificationService.ShowSingleOptionPromptAsync(prompt);

                // Option 0 is the document and option 1 the web link; a cancelled prompt or one
                // with no index does nothing.
                if (!result.Cancelled && result.Index.HasValue)
                {
                    if (result.Index == 0)
                    {
                        await OpenFile(selectedDocument);
                    }
                    else
                    {
                        await ShowWebLink(selectedDocument.Url);
                    }
                }
            }
            else if (hasFilePath)
            {
                await OpenFile(selectedDocument);
            }
            else if (hasUrl)
            {
                await ShowWebLink(selectedDocument.Url);
            }
        }

        private async Task OpenFile(SharedDocument selectedDocument)
        {
            var notification = await DocumentLauncher.LaunchSharedDocumentAsync(selectedDocument);

            if (!notification.IsValid())
            {
                await ShowAlertAsync(notification.ToString(), AlertSeverity.Warning);
            }
        }

        private async Task ShowWebLink(string url)
        {
            var notification = await WebBrowser.LaunchUrlAsync(url);

            if (!notification.IsValid())
            {
                // Unlike the file case, this passes the web-link error text in place of a
                // severity.
                await ShowAlertAsync(notification.ToString(), AppResources.WebLinkError);
            }
        }
    }
}
