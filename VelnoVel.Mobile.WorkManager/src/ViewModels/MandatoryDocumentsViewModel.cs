/*
 * Lists the shared template documents that must be attached to a work order for the current
 * lifecycle change, and tracks which ones are still outstanding. Initialise reads the action
 * context and change type. StartAsync then runs FetchDocumentsAsync, which compares the shared
 * documents with the work order's own documents, fills an Id-to-attached map and puts the
 * outstanding ones into Documents. LaunchDocument creates and opens a work order document for a
 * chosen template, links it back to the template, updates the map and removes the template from
 * the list. OnBackPressed checks the map and publishes a MandatoryDocumentsUpdatedEvent whose flag
 * says whether documents are still outstanding.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using MvvmCross.Commands;
    using VelnoVel.Core;
    using VelnoVel.Mobile.Core;
    using VelnoVel.Mobile.Core.Navigation;
    using VelnoVel.Mobile.Core.ViewModels;
    using VelnoVel.Mobile.WorkManager.Commands;
    using VelnoVel.Mobile.WorkManager.Events;
    using VelnoVel.Mobile.WorkManager.Models;
    using VelnoVel.Mobile.WorkManager.Repositories;
    using VelnoVel.Mobile.WorkManager.Resources;
    using static VelnoVel.Mobile.Core.Mxp;
    using ChangeType = VelnoVel.Mobile.WorkManager.Models.ChangeType;

    public class MandatoryDocumentsViewModel : MxpViewModel, IMandatoryDocumentsViewModel
    {
        /// <summary>
        /// Chooses which mandatory option counts, through
        /// ChangeTypeToExpressFeedbackDocumentMandatoryOption. It is the enum default when the
        /// parameters omit it.
        /// </summary>
        private ChangeType _changeType;

        // State information
        private StartActionContext _context;
        private readonly IOfflineStore _offlineStore;
        private bool _searchOpen;
        private string _searchText;
        private ObservableCollection<SharedDocument> _sharedDocuments;

        // Track whether SharedDocuments that are mandatory to be attached at a certain
        // stage of the lifecycle process, have been attached and thus requirement
        // to present these user is met.
        private readonly Dictionary<int, bool> _mandatoryTemplateDocumentsHasWorkOrderDocumentAttachedToWorkOrder = new Dictionary<int, bool>();

        public MandatoryDocumentsViewModel(
            IOfflineStore offlineManager)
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

        /// <summary>
        /// Mandatory dcoements need to be attached in order for the user to successfully
        /// navigate back to the work order detail page.
        /// </summary>
        /// <returns>True, if all mandatory documents attached else false.</returns>
        public bool OnBackPressed()
        {
            // One false entry is enough to block. An empty map, where nothing is mandatory or
            // nothing was fetched, takes the else branch and reports that nothing is outstanding.
            if (_mandatoryTemplateDocumentsHasWorkOrderDocumentAttachedToWorkOrder
                    .Where(x => x.Value == false).Count() > 0)
            {
                Messenger.Publish(new MandatoryDocumentsUpdatedEvent(this,
                    new MandatoryDocumentsUpdatedEventArgs<ActionContext, ChangeType>(_context,
                        _changeType,
                        true)));

                this.ShowAlertAsync(AppResources.MessageMandatoryDocumentsRequired);
            }
            else
            {
                // essentially provide the user with back navigation, disabled for canned actions
                // performed for the user by the application post shared document removal.
                Messenger.Publish(new MandatoryDocumentsUpdatedEvent(this,
                    new MandatoryDocumentsUpdatedEventArgs<ActionContext, ChangeType>(_context,
                        _changeType,
                        false)));
            }

            // Returns false on both paths. The outcome reaches listeners only through the flag in
            // the published event.
            return false;
        }

        public ObservableCollection<SharedDocument> Documents
        {
            get { return _sharedDocuments; }
            set { SetProperty(ref _sharedDocuments, value); }
        }

        /// <summary>
        /// Id.Value throws if the active connection has no Id.
        /// </summary>
        protected int CurrentUserProfileConnectionId => App.State().ActiveUserProfileConnection.Id.Value;

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // The context defaults to null when absent. The fetch and launch paths read
            // _context.WorkOrderId from it.
            _context = parameters.Read<StartActionContext>("ActionContext", null);
            _changeType = parameters.Read<ChangeType>("ChangeType", default(ChangeType));
        }

        public override async Task StartAsync()
        {
            await FetchDocumentsAsync();
        }

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("ViewMandatoryDocuments");
        }

        /// <summary>
        /// Maps each lifecycle change to the mandatory option that shared documents carry. Any
        /// other change type maps to NotApplicable.
        /// </summary>
        private ExpressFeedbackDocumentMandatoryOption ChangeTypeToExpressFeedbackDocumentMandatoryOption(ChangeType changeType)
        {
            switch (changeType)
            {
                case ChangeType.Start:
                    return ExpressFeedbackDocumentMandatoryOption.OnStart;
                case ChangeType.Pause:
                    return ExpressFeedbackDocumentMandatoryOption.OnPause;
                case ChangeType.Resume:
                    return ExpressFeedbackDocumentMandatoryOption.OnResume;
                case ChangeType.Stop:
                    return ExpressFeedbackDocumentMandatoryOption.OnStop;
                case ChangeType.Submit:
                    return ExpressFeedbackDocumentMandatoryOption.OnSubmit;
                default:
                    return ExpressFeedbackDocumentMandatoryOption.NotApplicable;
            }
        }

        /// <summary>
        /// A template counts as done when at least one work order document is linked to it. For
        /// pause and resume templates, the number of linked documents must also exceed the pause or
        /// resume count. For example, an OnPause template on a work order paused twice, with two
        /// linked documents, gives 2 &gt; 2, which is false, so it stays outstanding. A third
        /// attachment makes it 3 &gt; 2 and meets the condition.
        /// </summary>
        private async Task FetchDocumentsAsync()
        {
            IList<SharedDocument> unprocessedMandatorySharedDocuments = new List<SharedDocument>();

            var results = new Notification();

            var sharedDocuments = await _offlineStore.Documents.FetchSharedDocumentsAsync(
                CurrentUserProfileConnectionId,
                string.Empty,
                results);

            // A failed fetch shows an alert but processing carries on. If the list is null, the
            // map is left untouched and Documents ends up empty.
            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString());
            }

            if (sharedDocuments != null)
            {
                // Clearing first lets the fetch run again without Add hitting keys that are
                // already there.
                _mandatoryTemplateDocumentsHasWorkOrderDocumentAttachedToWorkOrder.Clear();

                // Keeps only templates whose mandatory option matches this change type and that
                // AttachableMandatoryDocument accepts.
                var mandatorySharedDocuments = sharedDocuments.Where(x => IsMandatoryTemplateDocument(x)
                                                                          && x.AttachableMandatoryDocument()).ToList();

                var workOrderDocuments = await FetchWorkOrderDocuments(_context.WorkOrderId);

                var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(_context.WorkOrderId);

                // If the work order documents could not be fetched, no template is recorded and
                // none is listed as outstanding.
                if (workOrderDocuments != null)
                {
                    foreach (var sharedDocument in mandatorySharedDocuments)
                    {
                        // Linkage is judged by MandatorySharedDocumentId, which LaunchDocument
                        // sets on the documents it creates.
                        bool hasBeenAttributed = workOrderDocuments.Count(x => x.MandatorySharedDocumentId == sharedDocument.Id) > 0;

                        bool pauseConditionMet = true;

                        if (sharedDocument.Mandatory == ExpressFeedbackDocumentMandatoryOption.OnPause)
                        {
                            pauseConditionMet = workOrderDocuments.Count(x => x.MandatorySharedDocumentId == sharedDocument.Id) > workOrder.HasBeenPausedCount;
                        }

                        bool resumeConditionMet = true;

                        if (sharedDocument.Mandatory == ExpressFeedbackDocumentMandatoryOption.OnResume)
                        {
                            resumeConditionMet = workOrderDocuments.Count(x => x.MandatorySharedDocumentId == sharedDocument.Id) > workOrder.HasBeenResumedCount;
                        }

                        var hasBeenProcessed = hasBeenAttributed && pauseConditionMet && resumeConditionMet;

                        if (!hasBeenProcessed)
                        {
                            unprocessedMandatorySharedDocuments.Add(sharedDocument);
                        }

                        // Records both done and outstanding templates, keyed by Id cast to int.
                        // OnBackPressed and RecordAttachedDocument read these entries.
                        _mandatoryTemplateDocumentsHasWorkOrderDocumentAttachedToWorkOrder.Add((int)sharedDocument.Id, hasBeenProcessed);
                    }
                }
            }

            // The search applies only to outstanding templates and checks code, description, name
            // and URL. An empty search keeps all of them.
            var filteredDocuments = !string.IsNullOrEmpty(SearchText) ? unprocessedMandatorySharedDocuments.Where(
                x => x.Code.Match(SearchText) ||
                     x.Description.Match(SearchText) ||
                     x.Name.Match(SearchText) ||
                     x.Url.Match(SearchText)) : unprocessedMandatorySharedDocuments;

            Documents = new ObservableCollection<SharedDocument>(filteredDocuments);
        }

        private async Task<IList<WorkOrderDocument>> FetchWorkOrderDocuments(int workOrderId)
        {
            var results = new Notification();

            // Documents pending delete are left out, so a removed attachment no longer counts
            // toward a template.
            var workOrderDocuments = await _offlineStore.Documents.FetchWorkOrderDocumentsAsync(
                workOrderId,
                results,
                includeDocumentsPendingDelete: false);

            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString());
            }

            return workOrderDocuments;
        }

        private bool IsMandatoryTemplateDocument(SharedDocument sharedDocument)
        {
            return sharedDocument.Mandatory == ChangeTypeToExpressFeedbackDocumentMandatoryOption(_changeType);
        }

        /// <summary>
        /// Creates and opens a work order document from the chosen template. On success, it links
        /// that document to the template, updates the map and drops the template from the list. On
        /// failure, only the error alert is shown.
        /// </summary>
        private async Task LaunchDocument(SharedDocument selectedDocument)
        {
            var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(_context.WorkOrderId);

            // This will also attach the work order document and record the label.
            var context = new CreateWorkOrderDocumentCommandContext(workOrder, selectedDocument);
            var createAndLaunchCommand = IoC.Resolve<ICreateAndLaunchWorkOrderDocumentCommand>();
            var commandResult = await createAndLaunchCommand.ExecuteAsync(context);

            if (!commandResult.Notification.IsValid())
            {
                await ShowAlertAsync(commandResult.Notification.ToString(SeverityType.Error));
            }
            else
            {
                if (commandResult.WorkOrderDocument != null)
                {
                    // Record mandatory document is attached to the work order document so that
                    //  the user can freely move around the application and not be forced back
                    //  to this viw view.
                    var updatedWorkOrderDocument = commandResult.WorkOrderDocument;
                    // Links the new document to the template. This is the field that
                    // FetchDocumentsAsync and RecordAttachedDocument count.
                    updatedWorkOrderDocument.MandatorySharedDocumentId = (int)selectedDocument.Id;
                    await _offlineStore.Documents.SaveOfflineWorkOrderDocumentAsync(CurrentUserProfileConnectionId, updatedWorkOrderDocument, false);
                }

                // Runs after the link is saved, so the fetch inside it can see the new link.
                await RecordAttachedDocument(selectedDocument, workOrder);

                await Insights.Track("TemplateAttached", new Dictionary<string, string>
                {
                    {
                        "TemplateName",
                        selectedDocument.Name
                    }
                });

                // Post attachment remove the document from list by default
                // so it is obvious to the user that a single document is only
                // ever allowed to be attached once.
                Documents.Remove(selectedDocument);
            }
        }

        /// <summary>
        /// Fillable web-link templates are marked done without a lookup. Other templates are marked
        /// from a fresh count of linked documents. If that fetch returns null, the entry is left as
        /// it was. Setting through the indexer adds the Id if it is missing.
        /// </summary>
        private async Task RecordAttachedDocument(SharedDocument selectedMandatoryTemplateDocument, WorkOrder workOrder)
        {
            var updatedWorkOrderDocuments = await FetchWorkOrderDocuments(workOrder.Id.Value);

            if (selectedMandatoryTemplateDocument.WeblinkFillable())
            {
                _mandatoryTemplateDocumentsHasWorkOrderDocumentAttachedToWorkOrder[
                        selectedMandatoryTemplateDocument.Id.Value] = true;
            }
            else if (updatedWorkOrderDocuments != null)
            {
                var hasBeenAttached = updatedWorkOrderDocuments.Count(y =>
                    y.MandatorySharedDocumentId == selectedMandatoryTemplateDocument.Id) > 0;

                _mandatoryTemplateDocumentsHasWorkOrderDocumentAttachedToWorkOrder[
                        selectedMandatoryTemplateDocument.Id.Value] = hasBeenAttached;
            }
        }
    }
}
