/*
 * Shows the shared documents available to the active user connection and lets the user attach one
 * to a work order. Initialise stores the work order from the navigation bundle, StartAsync loads
 * the list, and the fetch command rebuilds it filtered by the current search text. Attachable
 * documents are kept in a private list; it is loaded from the offline store while it is empty and
 * reused afterwards, so later searches filter in memory. Picking a document closes the view and
 * runs the create-and-launch command against the stored work order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class SharedDocumentsLookupViewModel : MxpViewModel, ISharedDocumentsLookupViewModel
    {
        private ObservableCollection<SharedDocument> _documents;
        /// <summary>
        /// Holds the unfiltered attachable documents; it stays empty, and so each fetch queries the
        /// store again, while no attachable document comes back.
        /// </summary>
        private List<SharedDocument> _originalDocuments = new List<SharedDocument>();
        private readonly IOfflineStore _offlineStore;
        private bool _searchOpen;
        private string _searchText;
        private WorkOrder _workOrder;

        public SharedDocumentsLookupViewModel(IOfflineStore offlineManager)
        {
            _offlineStore = offlineManager;

            FetchDocumentsCommand = new MvxAsyncCommand(FetchDocumentsAsync);
            LaunchDocumentCommand = new MvxAsyncCommand<SharedDocument>(LaunchDocument);
        }

        public IMvxAsyncCommand FetchDocumentsCommand { get; }

        public IMvxAsyncCommand<SharedDocument> LaunchDocumentCommand { get; }

        public bool SearchOpen
        {
            get { return _searchOpen; }
            set { SetProperty(ref _searchOpen, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        public ObservableCollection<SharedDocument> Documents
        {
            get { return _documents; }
            set { SetProperty(ref _documents, value); }
        }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // Must run before a document is launched, since LaunchDocument builds its context from
            // this work order.
            _workOrder = parameters.Read<WorkOrder>("WorkOrder");
        }

        public override async Task StartAsync()
        {
            await FetchDocumentsAsync();
        }

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("ViewSharedDocumentsLookup");
        }

        protected int CurrentUserProfileConnectionId
        {
            // Id.Value throws InvalidOperationException if the active connection has no id.
            get { return Mxp.App.State().ActiveUserProfileConnection.Id.Value; }
        }

        private async Task FetchDocumentsAsync()
        {
            if (_originalDocuments.Count == 0)
            {
                var results = new Notification();

                IList<SharedDocument> documents =
                    await
                        _offlineStore.Documents.FetchSharedDocumentsAsync(CurrentUserProfileConnectionId,
                            string.Empty, results);

                // Errors are shown but do not stop the method; whatever list came back is still
                // used.
                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }

                if (documents != null) //to overcome tests causing NRE
                {
                    //documents from server
                    _originalDocuments =
                        documents.Where(x => x.AttachableDocument()).ToList();
                }
            }

            // An empty or null search shows every cached document; otherwise a document stays when
            // its code, description, name or URL matches the text.
            IEnumerable<SharedDocument> docs = !string.IsNullOrEmpty(SearchText)
                ? _originalDocuments.Where(x =>
                    x.Code.Match(SearchText) ||
                    x.Description.Match(SearchText) ||
                    x.Name.Match(SearchText) ||
                    x.Url.Match(SearchText))
                : _originalDocuments;

            // A new collection replaces the old one, so the view is told of the change through the
            // Documents property.
            Documents = new ObservableCollection<SharedDocument>(docs);
        }

        private async Task LaunchDocument(SharedDocument selectedDocument)
        {
            // The lookup closes first; the create-and-launch command and any alert run after that.
            Close();
            var context = new CreateWorkOrderDocumentCommandContext(_workOrder, selectedDocument);
            CreateWorkOrderDocumentCommandResult result =
                await IoC.Resolve<ICreateAndLaunchWorkOrderDocumentCommand>().ExecuteAsync(context);

            // On failure only error-severity messages are shown; on success the chosen document's
            // name is tracked.
            if (!result.Notification.IsValid())
            {
                await ShowAlertAsync(result.Notification.ToString(SeverityType.Error), AlertSeverity.Error);
            }
            else
            {
                await Insights.Track("TemplateAttached", new Dictionary<string, string>
                {
                    {"TemplateName", selectedDocument.Name}
                });
            }
        }
    }
}
