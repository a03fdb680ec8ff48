/*
 * Checks whether a work order may be completed and then either opens the sign-off view or submits
 * the work order directly. ExecuteAsync first runs CanSubmitSignOffWorkOrderAsync in submit mode
 * and stops with its messages if that fails. The SignOff system option then picks the path, and
 * Maybe is settled by a yes/no prompt. The sign-off path validates again in sign-off mode into the
 * same Notification, works out whether waiver documents apply, and navigates. The other path hands
 * the work order to the ISubmitCommand resolved from IoC and returns its messages.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SubmitOrSignOffNavigationCommand : ISubmitOrSignOffNavigationCommand
    {
        #region Fields

        private readonly IOfflineStore _offlineStore;

        public SubmitOrSignOffNavigationCommand(IOfflineStore offlineStore, IFetchOfflineChangesCommand fetchOfflineChangesCommand)
        {
            _offlineStore = offlineStore;
            FetchOfflineChangesCommand = fetchOfflineChangesCommand;
        }

        #endregion

        #region Methods

        public async Task<ApplicationCommandResult> ExecuteAsync(SubmitOrSignOffWorkOrderContext context)
        {
            var result = new ApplicationCommandResult();
            // Shared by both validation passes and the waiver document fetches. The first pass
            // only lets execution continue when it is valid, so the second pass starts from a
            // valid notification.
            var results = new Notification();

            // Validate work order submit
            if (!await CanSubmitSignOffWorkOrderAsync(context.WorkOrder, context.SystemOptions, false, results))
            {
                result.Notification.AddRange(results);
                return result;
            }

            // Fetch the value from system options to determine whether we need to show the sign off view or submit work order.
            var signOffOption = await GetSignOffOption(context.WorkOrder.UserProfileConnectionId, result.Notification);
            // Yes and Maybe start on the sign-off path and any other value goes straight to
            // submit. Maybe is then replaced by the user's answer.
            var showSignOff = signOffOption == SignOff.Yes || signOffOption == SignOff.Maybe;

            if (signOffOption == SignOff.Maybe)
            {
                var confirmation = await ShowConfirmationAsync(AppResources.MessageConfirmOptionalSignOffTitle,
                    AppResources.MessageConfirmOptionalSignOff);

                showSignOff = confirmation == ConfirmationButtonResult.Yes;
            }

            if (showSignOff)
            {
                var showWaiverDocuments = false;
                // The same checks run with doSignOffValidation true, so the completed-status rules
                // compare SignOffActionWorkOrderStatusBaseStatus instead of the submit status.
                var canSignOffWorkOrder = await CanSubmitSignOffWorkOrderAsync(context.WorkOrder, context.SystemOptions, true, results);

                if (canSignOffWorkOrder)
                {
                    // This can add document fetch messages to results, which is why the next check
                    // tests results.IsValid() as well as canSignOffWorkOrder.
                    showWaiverDocuments = await ShowWaiverDocuments(context, results);
                }

                if (canSignOffWorkOrder && results.IsValid())
                {
                    ShowSignOffView(context.WorkOrder.Id.Value, showWaiverDocuments, context.SystemOptions.WorkSignOffSignatureOption);
                }
                else
                {
                    result.Notification.AddRange(results);
                }
            }
            else
            {
                // Reached when the option is neither Yes nor Maybe, or when the user declined the
                // optional sign-off.
                await Insights.Track("SignOffSkipped");
                var submitResults = await SubmitWorkOrderAsync(context.WorkOrder);
                result.Notification.AddRange(submitResults);
            }

            return result;
        }

        private bool CanAddWorkOrderTypeOfWork
        {
            // Feature switch that gates all type-of-work, failure analysis and labour checks in
            // CanSubmitSignOffWorkOrderAsync.
            get { return Mxp.App.Features.CanAddWorkOrderTypeOfWork(); }
        }

        private int CurrentUserConnectionId
        {
            // Used as the connection for the shared document fetch in ShowWaiverDocuments.
            get { return Mxp.App.State().ActiveUserProfileConnection.Id.Value; }
        }

        private IFetchOfflineChangesCommand FetchOfflineChangesCommand { get; set; }

        private INotificationService NotificationService
        {
            // Resolved from IoC on each access, not cached.
            get { return IoC.Resolve<INotificationService>(); }
        }

        /// <summary>
        /// Appends to the caller's results and returns results.IsValid(), so messages already in
        /// results also make it return false. The three field checks all run, so several messages
        /// can be reported at once. Each later check runs only while results is still valid.
        /// </summary>
        private async Task<bool> CanSubmitSignOffWorkOrderAsync(WorkOrder workOrder, SystemOptions systemOptions,
            bool doSignOffValidation, Notification results)
        {
            // Require that work has started on the date
            if (!workOrder.WorkStartedOn.HasValue)
            {
                results.Add(new NotificationItem(AppResources.WorkStartedOnNotSpecified));
            }
            // Require that work has ended on the date
            if (!workOrder.CompletedOn.HasValue)
            {
                results.Add(new NotificationItem(AppResources.CompletedOnNotSpecified));
            }
            // Require work found or performed
            if (string.IsNullOrEmpty(workOrder.ContractorWorkPerformed))
            {
                results.Add(new NotificationItem(AppResources.MessageSubmitInvalid));
            }

            Logger.Info(
                $"SubmitOrSignOffNavigationCommand: Feedback valid={results.IsValid()} [MobileStatus={workOrder.MobileStatus}, WorkStartedOn={workOrder.WorkStartedOn}, CompletedOn={workOrder.CompletedOn}, ContractorWorkPerformed={workOrder.ContractorWorkPerformed}]");

            // Adds a message to results when the current mobile status cannot move to Completed.
            WorkOrderStatusValidator.CanChangeStatus(workOrder.MobileStatus,
                MobileStatus.Completed, results);

            if (results.IsValid() && CanAddWorkOrderTypeOfWork)
            {
                if (!workOrder.TypeOfWorkId.HasValue)
                {
                    results.Add(new NotificationItem(AppResources.WorkOrderTypeOfWorkMustBeSpecified));
                }

                LookupTypeOfWork typeOfWork = null;
                if (results.IsValid())
                {
                    // Only reached when TypeOfWorkId is set, but the lookup uses
                    // TypeOfWorkServerId.
                    typeOfWork = await _offlineStore.TypesOfWork.FetchLookupTypeOfWorkAsync(
                        workOrder.UserProfileConnectionId,
                        workOrder.TypeOfWorkServerId.Value, results);
                }

                List<WorkTaskLabour> labourItems = null;
                if (results.IsValid())
                {
                    labourItems = await _offlineStore.WorkTaskLabour.FetchWorkTaskLabourByWorkOrderAsync(
                        workOrder.Id.Value,
                        results);
                }

                // doSignOffValidation chooses which configured base status is compared with
                // Completed below.
                var submitOrSignoffId = doSignOffValidation
                    ? systemOptions.SignOffActionWorkOrderStatusBaseStatus
                    : systemOptions.SubmitActionWorkOrderStatusBaseStatus;

                // The failure analysis and labour rules apply only when the configured status for
                // this action equals the Completed base status value.
                if (results.IsValid() && submitOrSignoffId == BaseStatusDescription.Completed.GetEnumEntityValue<int?>())
                {
                    // A null CheckStatusChangeWhenComplete counts as false.
                    if (systemOptions.CheckStatusChangeWhenComplete == true)
                    {
                        results.AddRange(ValidateFailureAnalysis(workOrder, typeOfWork));

                        if (results.IsValid())
                        {
                            // Sums normal time and the three overtime parts over all labour items,
                            // and a null list counts as 0. For example, items (2, 0.5, 0, 0) and
                            // (1, 0, 0, 0) give 3.5.
                            var labourTotal = labourItems == null
                                ? 0
                                : labourItems.Aggregate<WorkTaskLabour, double>(0, (current, labourItem) => current + (labourItem.NormalTime + labourItem.Overtime1 +
                                                                                  labourItem.Overtime2 +
                                                                                  labourItem.Overtime3));

                            // A null setting skips the labour check and true allows zero labour.
                            // Only false together with a total of 0 or less adds
                            // LabourMustBeSpecified.
                            if (systemOptions.AllowNoLabourFeedbackOnClosedWorkOrders.HasValue)
                            {
                                if (!systemOptions.AllowNoLabourFeedbackOnClosedWorkOrders.Value && labourTotal <= 0)
                                {
                                    results.Add(new NotificationItem(AppResources.LabourMustBeSpecified));
                                }
                            }
                        }
                    }
                }
            }

            return results.IsValid();
        }

        private async Task<List<WorkOrderChangeLogEntry>> FetchOfflineChangesAsync(int workOrderId)
        {
            return await FetchOfflineChangesCommand.ExecuteAsync(new FetchOfflineChangesCommandContext(workOrderId));
        }

        private async Task<SignOff> GetSignOffOption(int userProfileConnectionId, Notification notification)
        {
            // Returned unchanged when the options fetch fails, which makes ExecuteAsync ask the
            // user.
            var retSignOffOption = SignOff.Maybe;

            var fetchResults = new Notification();
            var systemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId,
                fetchResults);

            if (fetchResults.IsValid())
            {
                retSignOffOption = systemOptions.SignOff;
            }

            // Fetch messages are copied to the caller whether or not the fetch succeeded.
            notification.AddRange(fetchResults);

            return retSignOffOption;
        }

        /// <summary>
        /// NotApplicable is never mandatory. OnPause is mandatory only after a pause and OnResume
        /// only after a resume. Any other option is always mandatory.
        /// </summary>
        private bool IsMandatoryTemplateDocument(SharedDocument sharedDocument, bool userHasPausedWorkOrder, bool userHasResumedWorkOrder)
        {
            var isMandatory = sharedDocument.Mandatory != ExpressFeedbackDocumentMandatoryOption.NotApplicable;
            var isMandatoryWhenPaused = sharedDocument.Mandatory == ExpressFeedbackDocumentMandatoryOption.OnPause;
            var isMandatoryWhenResumed = sharedDocument.Mandatory == ExpressFeedbackDocumentMandatoryOption.OnResume;

            if (isMandatory)
            {
                if (isMandatoryWhenPaused) return userHasPausedWorkOrder;
                if (isMandatoryWhenResumed) return userHasResumedWorkOrder;

                return true;
            }

            return false;
        }

        private async Task<ConfirmationButtonResult> ShowConfirmationAsync(string title, string message)
        {
            var confirmation = await NotificationService.ShowConfirmationAsync(new YesNoConfirmation(message, title));

            // Any unconfirmed answer, including a dismissed prompt, maps to No.
            return confirmation.Confirmed ? ConfirmationButtonResult.Yes : ConfirmationButtonResult.No;
        }

        private void ShowSignOffView(int workOrderId, bool showWaiverDocuments,
            WorkSignOffSignatureOption workSignOffSignatureOption)
        {
            Insights.Track("SignOffFeedback");

            // The sign-off view receives the work order id, the waiver flag and the signature
            // option under these keys.
            var bundle = new MxpBundle();
            bundle.Write("WorkOrderId", workOrderId);
            bundle.Write("ShowWaiverDocuments", showWaiverDocuments);
            bundle.Write("WorkSignOffSignatureOption", workSignOffSignatureOption);

            var request = new NavigationRequest("SignOffView", new NavigationContext(bundle));

            IoC.Resolve<INavigationService>().Navigate(request);
        }

        private async Task<bool> ShowWaiverDocuments(SubmitOrSignOffWorkOrderContext context, Notification results)
        {
            // Get all mandatory template documents and check whether any of them is linked to a document
            // of the work order. Only then is the waiver documents screen shown.
            if (context?.WorkOrder?.Id != null)
            {
                var id = context.WorkOrder.Id.Value;

                var sharedDocuments =
                 (await _offlineStore.Documents.FetchSharedDocumentsAsync(CurrentUserConnectionId, string.Empty,
                     results))
                 .ToList();

                var workOrderDocuments = await _offlineStore.Documents.FetchWorkOrderDocumentsAsync(id, results, true);

                // The work order is re-read from the store to get current pause and resume counts,
                // and a null read gives false.
                var workOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(id, true);

                if (workOrder == null) return false;

                var userHasPausedWorkOrder = workOrder.HasBeenPausedCount > 0;
                var userHasResumedWorkOrder = workOrder.HasBeenResumedCount > 0;

                if (sharedDocuments != null && workOrderDocuments != null)
                {
                    // Keeps documents that have an Id, are mandatory for the current pause and
                    // resume state, and pass AttachableMandatoryDocument.
                    var mandatorySharedDocuments =
                        sharedDocuments.Where(x => x.Id.HasValue && IsMandatoryTemplateDocument(x, userHasPausedWorkOrder, userHasResumedWorkOrder) && x.AttachableMandatoryDocument()).ToList();

                    var mandatorySharedDocumentsIds = new List<int>();

                    if (mandatorySharedDocuments != null)
                    {
                        mandatorySharedDocumentsIds = mandatorySharedDocuments.Select(x => x.Id.Value).ToList();
                    }

                    // Returns true as soon as any work order document points at one of the
                    // mandatory shared documents; no match leaves false.
                    foreach (var mandatorySharedDocumentsId in mandatorySharedDocumentsIds)
                    {
                        if (workOrderDocuments.Any(x => x.MandatorySharedDocumentId == mandatorySharedDocumentsId))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private async Task<Notification> SubmitWorkOrderAsync(WorkOrder workOrder)
        {
            // Only the notification of the submit command's result is passed back to ExecuteAsync.
            var result = await IoC.Resolve<ISubmitCommand>().ExecuteAsync(new SubmitCommandContext(workOrder));

            return result.Notification;
        }

        /// <summary>
        /// A null type of work gives TypeOfWorkNotFound. Otherwise the required fields are checked
        /// in a fixed order and the method stops at the first missing one, so it reports at most
        /// one message. A null Require flag counts as not required.
        /// </summary>
        private Notification ValidateFailureAnalysis(WorkOrder workOrder, LookupTypeOfWork typeOfWork)
        {
            var results = new Notification();

            if (typeOfWork == null)
            {
                results.Add(new NotificationItem(AppResources.TypeOfWorkNotFound));
                return results;
            }

            if (typeOfWork.RequireFailedComponent.HasValue)
            {
                if (typeOfWork.RequireFailedComponent.Value)
                {
                    if (!workOrder.FailedComponentId.HasValue)
                    {
                        results.Add(new NotificationItem(AppResources.FAFailedComponentMustBeSet));
                        return results;
                    }
                }
            }

            if (typeOfWork.RequireFailureType.HasValue)
            {
                if (typeOfWork.RequireFailureType.Value)
                {
                    if (!workOrder.FailureTypeId.HasValue)
                    {
                        results.Add(new NotificationItem(AppResources.FAFailureTypeMustBeSet));
                        return results;
                    }
                }
            }

            if (typeOfWork.RequireFailure.HasValue)
            {
                if (typeOfWork.RequireFailure.Value)
                {
                    if (!workOrder.FailureId.HasValue)
                    {
                        results.Add(new NotificationItem(AppResources.FAFailureMustBeSet));
                        return results;
                    }
                }
            }

            if (typeOfWork.RequireRootCause.HasValue)
            {
                if (typeOfWork.RequireRootCause.Value)
                {
                    if (!workOrder.RootCauseId.HasValue)
                    {
                        results.Add(new NotificationItem(AppResources.FARootCauseMustBeSet));
                        return results;
                    }
                }
            }

            // Last check, so it falls through to the final return instead of returning early.
            if (typeOfWork.RequireRepairType.HasValue)
            {
                if (typeOfWork.RequireRepairType.Value)
                {
                    if (!workOrder.RepairTypeId.HasValue)
                    {
                        results.Add(new NotificationItem(AppResources.FARepairTypeMustBeSet));
                    }
                }
            }

            return results;
        }
        #endregion
    }
}
