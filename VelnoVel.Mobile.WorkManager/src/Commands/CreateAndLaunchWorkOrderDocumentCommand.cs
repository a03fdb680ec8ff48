/*
 * Creates a work order document from a shared document and opens it, taking one of three paths by
 * document kind. A fillable web link gets its URL placeholders filled with the active connection,
 * a freshly fetched auto-login token and the work order's server id. It then opens in the browser
 * and creates no document. A PDF is auto-filled from the work order, its tasks or its spares when
 * its template option matches, otherwise it is stored as is. Other documents that are not web
 * links only are stored unchanged. One Notification gates each step, and only a newly stored
 * document is launched.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Pdf;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Templates;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class CreateAndLaunchWorkOrderDocumentCommand : ICreateAndLaunchWorkOrderDocumentCommand
    {
        private readonly IDocumentLauncher _documentLauncher;
        private readonly IOfflineStore _offlineStore;
        private readonly IPdfWorkOrderWithDetailsRenderer _workOrderRenderer;
        private readonly IFetchAutoLoginTokenCommand _fetchAutoLoginTokenCommand;
        private readonly IPdfTemplateListRenderer<WorkTask> _workTaskRenderer;
        private readonly IPdfTemplateListRenderer<WorkTaskSpare> _workTaskSpareRenderer;

        public CreateAndLaunchWorkOrderDocumentCommand(IOfflineStore offlineManager, IPdfWorkOrderWithDetailsRenderer workOrderRenderer, IDocumentLauncher documentLauncher, IPdfTemplateListRenderer<WorkTask> workTaskRenderer, IPdfTemplateListRenderer<WorkTaskSpare> workTaskSpareRenderer, IFetchAutoLoginTokenCommand fetchAutoLoginTokenCommand)
        {
            _offlineStore = offlineManager;
            _workOrderRenderer = workOrderRenderer;
            _workTaskRenderer = workTaskRenderer;
            _workTaskSpareRenderer = workTaskSpareRenderer;
            _documentLauncher = documentLauncher;
            _fetchAutoLoginTokenCommand = fetchAutoLoginTokenCommand;
        }

        #region IApplicationCommand Implementation

        public async Task<CreateWorkOrderDocumentCommandResult> ExecuteAsync(CreateWorkOrderDocumentCommandContext context)
        {
            // Starts as success, so the later IsValid checks reflect only what the steps add.
            Notification results = Notification.Success();
            WorkOrderDocument newDocument = null;
            // The progress flag is switched on here and off in the finally block, so it clears
            // even if a step throws. The document launch below runs after it has cleared.
            Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));
            try
            {
                if (context.SharedDocument.WeblinkFillable())
                {
                    // Without this feature check, a fillable web link does nothing, and the result
                    // carries a null document with a valid notification.
                    if (Mxp.App.Features.CanAddAndEditSparesPhase2())
                    {
                        string autoLoginToken = await FetchAutoLoginTokenAsync(results);
                        // An empty token skips the browser launch, even when the notification is
                        // valid.
                        if (results.IsValid() && !string.IsNullOrEmpty(autoLoginToken))
                        {
                            // The named placeholders in the shared URL receive the server
                            // connection name, the user name, the token and the work order's
                            // ServerId as text.
                            string url = context.SharedDocument.Url.ReplaceUrlParameters(new System.Collections.Generic.Dictionary<string, string>
                            {
                                { "ServerConnectionName", Mxp.App.State().ActiveUserProfileConnection.ServerConnectionName },
                                { "UserName", Mxp.App.State().ActiveUserProfileConnection.UserName },
                                { "AutoLoginToken", autoLoginToken },
                                { "WorkOrderId", context.WorkOrder.ServerId.ToString()},
                            });

                            results.AddRange(await Mxp.Platform.WebBrowser().LaunchUrlAsync(url));
                        }
                    }
                }
                else if (context.SharedDocument.Extension?.ToUpper() == ".pdf".ToUpper())
                {
                    // The shared document must have an Id, because Id.Value is read. Its stored
                    // content is disposed when this block ends, after the rendered or the fallback
                    // path has used it.
                    using (DocumentContent sharedDocumentContent = await _offlineStore.Documents.FetchSharedDocumentContentAsync(context.SharedDocument.UserProfileConnectionId, context.SharedDocument.Id.Value, results))
                    {
                        if (results.IsValid())
                        {
                            var renderedFile = await AutoFillAsync(context.SharedDocument, sharedDocumentContent, context.WorkOrder, results);
                            // When rendering produced nothing, for example a PDF whose template
                            // option matches none of the renderers, the unfilled original is
                            // stored. If results is already invalid, this fallback still runs, but
                            // the launch below is skipped.
                            if (results.IsValid() && renderedFile != null)
                            {
                                using (var renderedStream = await renderedFile.OpenAsync(System.IO.FileAccess.Read))
                                {
                                    newDocument = await CreateDocument(context, renderedStream, results);
                                }
                            }
                            else
                            {
                                using (var renderedStream = await sharedDocumentContent.OpenAsync(System.IO.FileAccess.Read))
                                {
                                    newDocument = await CreateDocument(context, renderedStream, results);
                                }
                            }

                            // The rendered file is temporary and is deleted once the new document
                            // has been created from it.
                            if (renderedFile != null)
                            {
                                await renderedFile.DeleteAsync();
                            }
                        }
                    }
                }
                else if (!context.SharedDocument.WeblinkOnly())
                {

                    using (DocumentContent sharedDocumentContent = await _offlineStore.Documents.FetchSharedDocumentContentAsync(context.SharedDocument.UserProfileConnectionId, context.SharedDocument.Id.Value, results))
                    {
                        if (results.IsValid())
                        {
                            using (var renderedStream = await sharedDocumentContent.OpenAsync(System.IO.FileAccess.Read))
                            {
                                newDocument = await CreateDocument(context, renderedStream, results);
                            }
                        }
                    }
                }
            }
            finally
            {
                Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
            }

            // A document is launched only when it was newly stored and every earlier step left
            // results valid. The launcher's notifications are merged into the result.
            if (results.IsValid() && newDocument != null)
            {
                results.AddRange(await _documentLauncher.LaunchWorkOrderDocumentAsync(newDocument, false));
            }
            return new CreateWorkOrderDocumentCommandResult(newDocument) { Notification = results };

        }

        /// <summary>
        /// Runs the token command under its own operation and merges that command's notification
        /// into results. Only when results stays valid and an output arrives is the operation saved
        /// against the active connection and the token read. Otherwise an empty string is returned.
        /// </summary>
        private async Task<string> FetchAutoLoginTokenAsync(Notification results)
        {
            string token = string.Empty;
            var operation = new WorkManagerOperation(Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext());
            FetchAutoLoginTokenCommandResult autoLoginTokenResult = await _fetchAutoLoginTokenCommand.ExecuteAsync(operation);
            results.AddRange(autoLoginTokenResult.Notification);

            if (results.IsValid() && autoLoginTokenResult.IdentityAutoLoginTokenGetOutput != null)
            {
                results.AddRange(await operation.SaveAsync(Mxp.App.State().ActiveUserProfileConnection));
                token = autoLoginTokenResult.IdentityAutoLoginTokenGetOutput.Token;
            }

            return token;
        }


        /// <summary>
        /// Loads the work order's tasks and spares first, whichever template applies, then picks a
        /// renderer by TemplateOption. Any other option, or a load error, returns null, so the
        /// caller falls back to the original file.
        /// </summary>
        private async Task<IFile> AutoFillAsync(SharedDocument sharedDocument, DocumentContent documentContent, WorkOrder workOrder, Notification results)
        {
            IFile filledForm = null;
            var workTasks = await _offlineStore.WorkTasks.FetchTasksAsync(workOrder.Id.Value, results, true);
            var workTaskSpares = await _offlineStore.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(workOrder.Id.Value, results);

            if (results.IsValid())
            {
                // Work order and sign-off templates both go to the work order renderer, which
                // receives the content object itself rather than a stream.
                if (sharedDocument.TemplateOption == TemplateOption.WorkOrderTemplate || sharedDocument.TemplateOption == TemplateOption.SignOff)
                {
                    DefaultTemplateMappingRegistry templateMappingRegistry = new DefaultTemplateMappingRegistry();
                    filledForm = await _workOrderRenderer.RenderAsync(documentContent, workOrder, templateMappingRegistry, PdfTemplateRenderOptions.Empty(), results);
                }
                else if (sharedDocument.TemplateOption == TemplateOption.WorkTaskTemplate)
                {
                    // The task and spare renderers read from a stream opened here, which is closed
                    // when rendering returns.
                    using (var stream = await documentContent.OpenAsync(System.IO.FileAccess.Read))
                    {
                        filledForm = await _workTaskRenderer.RenderAsync(stream, workTasks, new WorkTaskTemplateMappings(), PdfTemplateRenderOptions.Empty(), results);
                    }
                }
                else if (sharedDocument.TemplateOption == TemplateOption.WorkTaskSpareTemplate)
                {
                    using (var stream = await documentContent.OpenAsync(System.IO.FileAccess.Read))
                    {
                        filledForm = await _workTaskSpareRenderer.RenderAsync(stream, workTaskSpares, new WorkTaskSpareTemplateMappings(), PdfTemplateRenderOptions.Empty(), results);
                    }
                }
            }

            return filledForm;
        }

        private async Task<WorkOrderDocument> CreateDocument(CreateWorkOrderDocumentCommandContext context, System.IO.Stream content, Notification results)
        {
            // The name is WorkOrder.Code, "_", SharedDocument.Code, "_", a local timestamp in
            // yyyyMMddhhmmss, then the shared extension. The hh specifier is the 12-hour clock
            // with no AM/PM marker, so that part runs 01 to 12.
            string fileName = context.WorkOrder.Code + "_" + context.SharedDocument.Code + "_" + SystemTime.LocalNow().ToString("yyyyMMddhhmmss") + context.SharedDocument.Extension;
            return await _offlineStore.Documents.CreateWorkOrderDocumentAsync(context.WorkOrder, fileName, content, results, true);
        }

        #endregion
    }
}
