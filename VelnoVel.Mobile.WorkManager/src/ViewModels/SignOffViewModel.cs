/*
 * Initialise reads the work order id and the waiver and signature options, trims the wizard steps
 * and publishes the change. StartAsync then loads the work order, the system options and, when
 * asked, the waiver documents; only after that does it create the validator and set the current
 * step. The sign and clear commands write signature images straight onto the loaded WorkOrder.
 * They stay disabled until the work order is loaded and while a sign-off runs. Completing the
 * wizard validates against the sign-off rule set. SignOffWorkOrderAsync then saves the waiver
 * answers and the work order, renders the template to a file, submits it with the GPS position and
 * deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.Plugins.SignaturePad;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Pdf;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// The sign-off wizard ("SignOffView", WorkOrderId, ShowWaiverDocuments and
    /// WorkSignOffSignatureOption): waiver answers for the mandatory documents, the contractor's
    /// and the client's signature, the details and the feedback. Completing it validates the
    /// sign-off rules, fills the sign-off template with the work order and its signatures and
    /// signs the work order off with that document. Every step shares this view model.
    /// </summary>
    public class SignOffViewModel : MxpWizardViewModel, ISignOffViewModel, IBindableValidatorListener
    {
        private readonly ILocationHelper _locationHelper;
        /// <summary>
        /// The constructor null-checks only the offline store. The location helper and the renderer
        /// are used only inside SignOffWorkOrderAsync.
        /// </summary>
        private readonly IOfflineStore _offlineStore;
        private readonly IPdfWorkOrderWithDetailsRenderer _workOrderRenderer;

        /// <summary>
        /// True only while OnCompleteWizardAsync awaits SignOffWorkOrderAsync. While set, it
        /// disables both signature commands and both wizard directions.
        /// </summary>
        private bool _isSigningOff;
        private bool _showWaiverDocuments;
        private SystemOptions _systemOptions;
        private ObservableCollection<WorkOrderDocumentWaiverItem> _waiverDocuments;
        /// <summary>
        /// Holds the document objects behind WaiverDocuments, so SaveWaiverAnswersAsync can write
        /// the answers back to them. It starts empty, matching the empty WaiverDocuments when
        /// waivers are not shown.
        /// </summary>
        private List<WorkOrderDocument> _waiverWorkOrderDocuments = new List<WorkOrderDocument>();
        private WorkOrder _workOrder;

        public SignOffViewModel(IOfflineStore offlineStore, ILocationHelper locationHelper, IPdfWorkOrderWithDetailsRenderer workOrderRenderer)
            : base(new SignOffViewModelWizardStepsRegistry())
        {
            Check.ArgumentNotNull(offlineStore, nameof(offlineStore));

            _offlineStore = offlineStore;
            _locationHelper = locationHelper;
            _workOrderRenderer = workOrderRenderer;

            // Only the validator type is registered here. The Validator itself is created in
            // StartAsync, once the work order is loaded.
            ValidationMap.Add<SignOffWorkOrderValidator>();

            // The parameter tells the signatures apart: true is the client's, false or none the
            // contractor's.
            SignCommand = new MvxAsyncCommand<bool?>(client => RequestSignatureAsync(client ?? false), _ => CanSign());
            // Both commands share CanSign, so they are refreshed together whenever WorkOrder or
            // _isSigningOff changes.
            ClearSignatureCommand = new MvxCommand<bool?>(ClearSignature, _ => CanSign());
        }

        #region Properties

        public IMvxCommand<bool?> ClearSignatureCommand { get; }

        public bool ShowWaiverDocuments
        {
            get => _showWaiverDocuments;
            private set => SetProperty(ref _showWaiverDocuments, value);
        }

        public IMvxAsyncCommand<bool?> SignCommand { get; }

        public SystemOptions SystemOptions
        {
            get => _systemOptions;
            private set => SetProperty(ref _systemOptions, value);
        }

        /// <summary>
        /// One yes/no answer for each mandatory document attached to the work order.
        /// </summary>
        public ObservableCollection<WorkOrderDocumentWaiverItem> WaiverDocuments
        {
            // Created lazily so bindings never see null before the waivers are fetched.
            // FetchWaiverDocumentsAsync later replaces the whole collection and raises a change.
            get => _waiverDocuments ?? (_waiverDocuments = new ObservableCollection<WorkOrderDocumentWaiverItem>());
            private set => SetProperty(ref _waiverDocuments, value);
        }

        public override string WizardTitle => AppResources.MobileStatusActionSignOff;

        public WorkOrder WorkOrder
        {
            get => _workOrder;
            private set => SetProperty(ref _workOrder, value);
        }

        /// <summary>
        /// The cast matches the registry that the constructor passes to the base class.
        /// </summary>
        private SignOffViewModelWizardStepsRegistry SignOffWizardSteps => (SignOffViewModelWizardStepsRegistry)WizardSteps;

        /// <summary>
        /// Read only from the navigation parameters, defaulting to 0 when the parameter is missing.
        /// </summary>
        private int WorkOrderId { get; set; }

        #endregion

        #region Wizard step

        /// <summary>
        /// Blocking both directions during sign-off keeps the user on the completing step until the
        /// result is known.
        /// </summary>
        public bool CanStepNext() => !_isSigningOff;

        public bool CanStepPrevious() => !_isSigningOff;

        #endregion

        #region Life cycle

        /// <summary>
        /// The steps are trimmed here, before the view builds its pages from them.
        /// </summary>
        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            WorkOrderId = parameters.Read("WorkOrderId", 0);
            ShowWaiverDocuments = parameters.Read("ShowWaiverDocuments", false);

            // Steps are trimmed before PublishWizardStepsChangeEvent announces the new list. The
            // signature option defaults to ArtisanAndClient.
            SignOffWizardSteps.ShowWaiverDocuments(ShowWaiverDocuments);
            SignOffWizardSteps.ShowSignatureOptions(parameters.Read("WorkSignOffSignatureOption", WorkSignOffSignatureOption.ArtisanAndClient));
            PublishWizardStepsChangeEvent();
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            var results = new Notification();
            // If no work order comes back, StartAsync stops here. No validator is created,
            // CurrentStep stays unset, and the commands stay disabled because CanSign needs a work
            // order.
            WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, false);
            if (WorkOrder == null)
            {
                return;
            }

            // Errors from fetching the options and the waiver documents collect in the same
            // results. They are shown together in one alert at the end, after the validator
            // exists.
            SystemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(WorkOrder.UserProfileConnectionId, results);
            if (ShowWaiverDocuments)
            {
                await FetchWaiverDocumentsAsync(results);
            }

            // The sign-off rules read the system options, so validation starts once they are here.
            Validator = new BindableValidator(WorkOrder, new TranslateErrorOptions(AppResources.ResourceManager)) { Listener = this };
            // A step that is already set is kept. Otherwise this view model becomes the step.
            CurrentStep ??= this;
            // Raised now because CanSign depends on WorkOrder, which has only just been loaded.
            SignCommand.RaiseCanExecuteChanged();
            ClearSignatureCommand.RaiseCanExecuteChanged();

            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        /// <summary>
        /// Both whole and single-property validation run the sign-off rule set. They receive
        /// SystemOptions under the key "SystemOptions", passed as it is, null included.
        /// </summary>
        public void OnValidate(ValidationContext context)
        {
            context.ProjectId = Constants.RuleSets.SignOffRules;
            context.Items["SystemOptions"] = SystemOptions;
        }

        public void OnValidateProperty(ValidationContext context)
        {
            OnValidate(context);
        }

        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("SignOffView");
        }

        #endregion

        #region Wizard

        /// <summary>
        /// A count of zero shows nothing. The caller does not wait for the toast, as this method is
        /// async void.
        /// </summary>
        public override async void WizardStepErrorsOccured(int errorCount)
        {
            if (errorCount > 0)
            {
                await ShowToastAsync(string.Format(CultureInfo.CurrentUICulture, AppResources.WizardStepErrorsOccured, errorCount));
            }
        }

        protected override async Task OnCompleteWizardAsync()
        {
            // Any validation error stops completion before anything is saved or the commands are
            // disabled.
            var results = Validator.Validate();
            if (!results.IsValid())
            {
                await ShowErrorsAlertAsync(results);
                return;
            }

            // The flag and both command refreshes bracket the sign-off. The finally block resets
            // them even if SignOffWorkOrderAsync throws, so the wizard is not left locked.
            _isSigningOff = true;
            SignCommand.RaiseCanExecuteChanged();
            ClearSignatureCommand.RaiseCanExecuteChanged();
            try
            {
                // The spinner's scope ends as soon as the sign-off returns, before success or
                // failure is handled.
                using (ShowProgressSpinner(AppResources.MobileStatusActionSignOff))
                {
                    results = await SignOffWorkOrderAsync();
                }
            }
            finally
            {
                _isSigningOff = false;
                SignCommand.RaiseCanExecuteChanged();
                ClearSignatureCommand.RaiseCanExecuteChanged();
            }

            // On success the work list is shown directly, rather than going back through OnClose.
            // On failure the user stays in the wizard and sees the combined messages.
            if (results.IsValid())
            {
                await Mxp.Insights.Track("SignOffCompleted");
                Mxp.App.NavigationService().ShowWorkListAfterSignOff();
            }
            else
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        protected override void OnCurrentStepIndexChanged()
        {
            ChangePresentation(new HideKeyboardHint(this));
        }

        #endregion

        #region Signatures

        /// <summary>
        /// Asks the signature pad for a signature and puts the picture on the work order; a
        /// cancelled pad keeps the signature there was.
        /// </summary>
        public async Task RequestSignatureAsync(bool clientSignature)
        {
            var title = clientSignature ? AppResources.LabelClientSignature : AppResources.LabelArtisanSignature;
            var result = await Mxp.Device.SignaturePad().RequestSignatureAsync(title);

            // A success with a null or empty image is treated like a cancel: nothing changes and
            // no alert appears. Of the other outcomes, only Failed shows its reasons.
            if (result.TaskResult == DeviceTaskResult.Success && result.Image?.Length > 0)
            {
                if (clientSignature)
                {
                    WorkOrder.ClientSignature = result.Image;
                }
                else
                {
                    WorkOrder.Signature = result.Image;
                }
            }
            else if (result.TaskResult == DeviceTaskResult.Failed)
            {
                await ShowAlertAsync(result.ResultReasons.ToString(), AlertSeverity.Error);
            }
        }

        private bool CanSign() => WorkOrder != null && !_isSigningOff;

        private void ClearSignature(bool? clientSignature)
        {
            // Only an explicit true clears the client's signature. Both false and null clear the
            // contractor's.
            if (clientSignature == true)
            {
                WorkOrder.ClientSignature = null;
            }
            else
            {
                WorkOrder.Signature = null;
            }
        }

        #endregion

        #region Sign-off

        /// <summary>
        /// The mandatory documents attached to the work order, each with the waiver text of the
        /// template it was made from.
        /// </summary>
        private async Task FetchWaiverDocumentsAsync(Notification results)
        {
            // Both fetches write into the caller's results. If either reports a problem,
            // WaiverDocuments and the document list keep their previous contents.
            var sharedDocuments = await _offlineStore.Documents.FetchSharedDocumentsAsync(WorkOrder.UserProfileConnectionId, string.Empty, results);
            var workOrderDocuments = await _offlineStore.Documents.FetchWorkOrderDocumentsAsync(WorkOrderId, results, false);
            if (!results.IsValid())
            {
                return;
            }

            // Only documents made from a mandatory shared document take part in the waiver.
            _waiverWorkOrderDocuments = workOrderDocuments.Where(x => x.MandatorySharedDocumentId.HasValue).ToList();
            WaiverDocuments = new ObservableCollection<WorkOrderDocumentWaiverItem>(_waiverWorkOrderDocuments.Select(document =>
            {
                // A document whose shared template is not found still gets a row, with Mandatory
                // set to NotApplicable and no waiver text.
                var sharedDocument = sharedDocuments.FirstOrDefault(x => x.Id == document.MandatorySharedDocumentId);
                return new WorkOrderDocumentWaiverItem
                {
                    ParentWorkOrderId = WorkOrderId,
                    WorkOrderDocumentId = document.Id.Value,
                    WorkOrderDocumentName = document.Name,
                    SharedMandatoryDocumentId = document.MandatorySharedDocumentId.Value,
                    Mandatory = sharedDocument?.Mandatory ?? ExpressFeedbackDocumentMandatoryOption.NotApplicable,
                    WaiverDescription = sharedDocument?.WaiverDescription,
                    WaiverResult = document.WaiverResult
                };
            }));
        }

        /// <summary>
        /// Stores the waiver answers on their documents and returns them as text for the sign-off
        /// document, one "name: answer" line per document.
        /// </summary>
        private async Task<string> SaveWaiverAnswersAsync(Notification results)
        {
            var lines = new List<string>();
            foreach (var item in WaiverDocuments)
            {
                // First is used rather than FirstOrDefault because each waiver row was built from
                // this same list in FetchWaiverDocumentsAsync, so every row has a matching
                // document.
                var document = _waiverWorkOrderDocuments.First(x => x.Id == item.WorkOrderDocumentId);
                document.WaiverResult = item.WaiverResult;
                // Each document is saved even after an earlier save reported errors. All the items
                // go into the caller's notification.
                results.AddRange(await _offlineStore.Documents.SaveOfflineWorkOrderDocumentAsync(WorkOrder.UserProfileConnectionId, document, false));

                // YesCompleted maps to LabelYesCompleted, NoNotCompleted maps to
                // LabelNoNotCompleted, and any other value maps to LabelNotDefined.
                var answer = item.WaiverResult == DocumentWaiverOption.YesCompleted
                    ? AppResources.LabelYesCompleted
                    : item.WaiverResult == DocumentWaiverOption.NoNotCompleted ? AppResources.LabelNoNotCompleted : AppResources.LabelNotDefined;
                // For example, a document named Permit that was answered yes gives the line
                // "Permit: " followed by the LabelYesCompleted text.
                lines.Add($"{item.WorkOrderDocumentName}: {answer}");
            }

            // With no waiver rows, the summary is an empty string.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Keeps the feedback and signature names entered in the wizard, fills the sign-off template
        /// and signs the work order off with the filled document and the current position.
        /// </summary>
        private async Task<Notification> SignOffWorkOrderAsync()
        {
            var results = new Notification();
            var connectionId = WorkOrder.UserProfileConnectionId;

            // The answers are saved to their documents, and the summary is set on the work order,
            // before any check below. Both remain even when the sign-off stops early.
            WorkOrder.DocumentsWaiverSummary = await SaveWaiverAnswersAsync(results);

            // Picks the first shared document marked as the sign-off template whose extension
            // equals the PDF extension, ignoring case. A null list from the fetch leaves template
            // null.
            var template = (await _offlineStore.Documents.FetchSharedDocumentsAsync(connectionId, string.Empty, results))
                ?.FirstOrDefault(x => x.TemplateOption == TemplateOption.SignOff && string.Equals(x.Extension, FileTypeExtensions.Pdf, StringComparison.OrdinalIgnoreCase));
            // This check also catches errors from saving the waiver answers, so those stop the
            // sign-off before the template is looked at.
            if (!results.IsValid())
            {
                return results;
            }

            if (template == null)
            {
                // The option name is appended in brackets, e.g. "[SignOff]".
                results.Add(new NotificationItem(AppResources.DocumentTemplateNotfound + $"[{TemplateOption.SignOff}]"));
                return results;
            }

            // The work order, with its signatures and waiver summary, is saved before rendering.
            // It stays saved even if rendering or signing off fails later.
            results.AddRange(await _offlineStore.WorkOrders.SaveOfflineWorkOrderAsync(connectionId, WorkOrder));
            if (!results.IsValid())
            {
                return results;
            }

            IFile signOffFile;
            // The template content stream is disposed once the renderer returns. The rendered
            // IFile is used after that.
            using (var templateContent = await _offlineStore.Documents.FetchSharedDocumentContentAsync(connectionId, template.Id.Value, results))
            {
                if (!results.IsValid())
                {
                    return results;
                }

                signOffFile = await _workOrderRenderer.RenderAsync(templateContent, WorkOrder, new DefaultTemplateMappingRegistry(), PdfTemplateRenderOptions.Empty(), results);
            }

            // The sign-off is submitted only when rendering reported no errors and produced a
            // file.
            if (results.IsValid() && signOffFile != null)
            {
                // The position may be null. The sign-off then receives a null well-known text.
                var position = await _locationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.High);
                // The name joins the work order code and the template code with underscores, adds
                // a local timestamp in yyyyMMddhhmmss form, where hh is the 12-hour clock hour,
                // and ends with the PDF extension.
                var document = new WorkOrderDocument
                {
                    UserProfileConnectionId = connectionId,
                    ParentId = WorkOrder.Id,
                    Name = WorkOrder.Code + "_" + template.Code + "_" + SystemTime.LocalNow().ToString("yyyyMMddhhmmss", CultureInfo.InvariantCulture) + FileTypeExtensions.Pdf,
                    Classification = DocumentClassification.Signoff
                };

                // The file is open for reading only while SignOffAsync runs, and the stream is
                // closed before the file is deleted.
                using (var content = await signOffFile.OpenAsync(FileAccess.Read))
                {
                    results.AddRange(await _offlineStore.WorkOrders.SignOffAsync(document, content, position?.ToWellKnownText()));
                }

                // The rendered file is deleted once the sign-off call returns, whatever results it
                // added.
                await signOffFile.DeleteAsync();
            }

            return results;
        }

        #endregion
    }
}
