/*
 * Fills a work-order PDF template with work-order field values. It can also fill list templates
 * for work tasks and task spares, whose codes are read from form fields in the work-order
 * template, and merges all filled forms into one new PDF in a local Temp folder. RenderAsync
 * drives the steps on a background task and passes one Notification to every step. Each fill step
 * runs only while that Notification is still valid, so an error recorded earlier skips the later
 * fills. The work-order stream is read for the codes before it is rewound and rendered.
 */
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mivoza.Pdf;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
  public class PdfWorkOrderWithDetailsRenderer : IPdfWorkOrderWithDetailsRenderer
  {
    private readonly IOfflineStore _offlineStore;
    /// <summary>
    /// Each renderer writes its filled form to a file that MergeAndApplyOptionsAsync later opens
    /// again and combines.
    /// </summary>
    private readonly IPdfTemplateRenderer _workOrderRenderer;
    private readonly IPdfTemplateListRenderer<WorkTask> _workTaskRenderer;
    private readonly IPdfTemplateListRenderer<WorkTaskSpare> _workTaskSpareRenderer;

    public PdfWorkOrderWithDetailsRenderer(
      IPdfTemplateRenderer workOrderRenderer,
      IPdfTemplateListRenderer<WorkTask> workTaskRenderer,
      IPdfTemplateListRenderer<WorkTaskSpare> workTaskSpareRenderer,
      IOfflineStore offlineStore)
    {
      _workOrderRenderer = workOrderRenderer;
      _workTaskRenderer = workTaskRenderer;
      _workTaskSpareRenderer = workTaskSpareRenderer;
      _offlineStore = offlineStore;
    }

    /// <summary>
    /// Returns the merged file. Lookup and fetch problems are recorded in results rather than
    /// thrown, and any exception is caught, logged and added to results.
    /// </summary>
    public async Task<IFile> RenderAsync(
      DocumentContent workOrderDocumentContent,
      WorkOrder workOrder,
      ITemplateMappingRegistry templateMappings,
      PdfTemplateRenderOptions options,
      VelnoVel.Core.Notification results)
    {
      // Declared outside the try block so that the catch block can see whether a merged file was
      // already produced.
      IFile filledForm = null;

      return await Task.Run(async  () => {
        try
        {
          Logger.Info((GetType().Name) + ": Autofill PDF document - Started");

          IFile workOrderForm = null;
          var templates = new WorkOrderListTemplates();
          // The work-order form is built only if results carry no errors on entry.
          if (results.IsValid())
          {
            // Create 'work-order' pdf form
            var workOrderFields = new List<ITemplateField>();
            // System fields are added first, then work-order fields, and the whole list is passed
            // to the renderer in that order.
            workOrderFields.AddRange(templateMappings.System.Create(workOrder));
            workOrderFields.AddRange(templateMappings.WorkOrder.Create(workOrder));

            // One stream serves two reads: the template-code lookup and the render.
            using var stream = await workOrderDocumentContent.OpenAsync(FileAccess.Read);

            // Lookup details document (task, task-spare, etc) by code
            templates = await LookupWorkOrderListTemplates(stream, workOrder, results);

            // Reset stream position for 'work-order' document
            stream.Seek(0, SeekOrigin.Begin);
            // Empty options are passed here on purpose. The caller's flattening and security
            // options are applied once, to the merged document.
            workOrderForm = await _workOrderRenderer.RenderAsync(stream, workOrderFields, PdfTemplateRenderOptions.Empty(), results);
          }
          Logger.Info((GetType().Name) + ": Work Order template filled");


          IFile workTaskForm = null;
          // WorkTask is null when the template's task code field is empty or no shared document
          // matched it.
          if (results.IsValid() && templates.WorkTask != null)
          {
            // Fetch Work-Tasks
            var records = await _offlineStore.WorkTasks.FetchTasksAsync(workOrder.Id.Value, results, true);

            // The list template's content is fetched through the connection id stored on the
            // matched shared document, not the work order's.
            using var workTaskDocumentContent = await _offlineStore.Documents.FetchSharedDocumentContentAsync(templates.WorkTask.UserProfileConnectionId, templates.WorkTask.Id.Value, results);

            using var stream = await workTaskDocumentContent.OpenAsync(FileAccess.Read);
            workTaskForm = await _workTaskRenderer.RenderAsync(stream, records, templateMappings.WorkTask, PdfTemplateRenderOptions.Empty(), results);
          }
          Logger.Info((GetType().Name) + ": Work Tasks template filled");


          IFile workTaskSparesForm = null;
          if (results.IsValid() && templates.WorkTaskSpare != null)
          {
            // Fetch Work-Task-Spares
            var records = await _offlineStore.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(workOrder.Id.Value, results);

            using var workTaskDocumentContent = await _offlineStore.Documents.FetchSharedDocumentContentAsync(templates.WorkTaskSpare.UserProfileConnectionId, templates.WorkTaskSpare.Id.Value, results);

            using var stream = await workTaskDocumentContent.OpenAsync(FileAccess.Read);
            workTaskSparesForm = await _workTaskSpareRenderer.RenderAsync(stream, records, templateMappings.WorkTaskSpare, PdfTemplateRenderOptions.Empty(), results);
          }
          Logger.Info((GetType().Name) + ": Work Task Spares template filled");

          // A list form that was not produced is null and is left out of the merge.
          filledForm = await MergeAndApplyOptionsAsync(workOrderForm, workTaskForm, workTaskSparesForm, options);

          Logger.Info((GetType().Name) + ": Autofill PDF document - Done");
        }
        catch (Exception ex)
        {
          // The exception message is recorded so the caller can see the failure through results as
          // well as the log.
          results.Add(new VelnoVel.Core.NotificationItem(ex.Message));
          Logger.Error(ex, (GetType().Name) + ": Autofill PDF document - FAILED");

          if (filledForm != null)
            await filledForm.DeleteAsync();
        }

        return filledForm;
      }).ConfigureAwait(false);
    }

    /// <summary>
    /// A null property means that list template is not used.
    /// </summary>
    private class WorkOrderListTemplates
    {
      public SharedDocument WorkTask { get; set; }
      public SharedDocument WorkTaskSpare { get; set; }
    }

    /// <summary>
    /// A null or empty code returns null without a message. Otherwise the first document matching
    /// both code and template option is returned. For example, code "T1" with no WorkTaskTemplate
    /// document returns null and adds "'T1' - [WorkTaskTemplate]" after the not-found text.
    /// </summary>
    private SharedDocument LookupSharedDocument(IList<SharedDocument> documents, string code, TemplateOption templateOption, VelnoVel.Core.Notification results)
    {
      SharedDocument document = null;
      if (!string.IsNullOrEmpty(code))
      {
        document = documents.FirstOrDefault(x => x.Code == code && x.TemplateOption == templateOption);
        if (document == null)
        {
          results.Add(new VelnoVel.Core.NotificationItem(AppResources.DocumentTemplateNotfound + $"'{code}' - [{templateOption}]"));
        }
      }

      return document;
    }

    /// <summary>
    /// Reads the two template codes from the work-order form fields. Shared documents are fetched
    /// only if at least one code is present, and are matched only if that fetch left results valid.
    /// Otherwise both templates stay null.
    /// </summary>
    private async Task<WorkOrderListTemplates> LookupWorkOrderListTemplates(Stream workOrderTemplateStream, WorkOrder workOrder, Notification results)
    {
      // Lookup 'Task-Document' and 'Task-Spare-Document'
      var document = new PdfFixedDocument(workOrderTemplateStream);

      // Read template codes
      var taskTemplateCode = document.Form.Fields.ReadFieldValue("WorkOrder_TaskTemplateCode");
      var taskSpareTemplateCode = document.Form.Fields.ReadFieldValue("WorkOrder_TaskSpareTemplateCode");

      var templates = new WorkOrderListTemplates();
      if (!string.IsNullOrEmpty(taskTemplateCode) || !string.IsNullOrEmpty(taskSpareTemplateCode))
      {
        // Fetch all available shared-documents
        var sharedDocuments = await _offlineStore.Documents.FetchSharedDocumentsAsync(workOrder.UserProfileConnectionId, null, results);

        if (results.IsValid())
        {
          templates.WorkTask = LookupSharedDocument(sharedDocuments, taskTemplateCode, TemplateOption.WorkTaskTemplate, results);
          templates.WorkTaskSpare = LookupSharedDocument(sharedDocuments, taskSpareTemplateCode, TemplateOption.WorkTaskSpareTemplate, results);
        }
      }
      return templates;
    }

    private async Task<IFile> CreateTemporaryFileAsync()
    {
      // Generate unique template filename
      var outputFileName = Guid.NewGuid();

      // Create local 'Temp' folder
      var folder = await Platform.FileSystem.LocalStorage.CreateFolderAsync("Temp",
        CreationCollisionOption.OpenIfExists);

      // Create a file in local 'Temp' folder...
      return await folder.CreateFileAsync(outputFileName.ToString()
        , CreationCollisionOption.GenerateUniqueName);
    }


    /// <summary>
    /// Uses the work-order form as the base document, appends the task form and then the spare
    /// form, and writes the result to a new temporary file. The work-order form is opened without a
    /// null check.
    /// </summary>
    private async Task<IFile> MergeAndApplyOptionsAsync(IFile workOrderForm, IFile workTaskForm, IFile workTaskSpareForm, PdfTemplateRenderOptions options)
    {
      using var workOrderStream = await workOrderForm.OpenAsync(FileAccess.ReadWrite);

      var document = new PdfFixedDocument(workOrderStream);

      if (workTaskForm != null)
      {
        using var workTaskStream = await workTaskForm.OpenAsync(FileAccess.ReadWrite);
        document.AppendFile(workTaskStream);
      }

      if (workTaskSpareForm != null)
      {
        using var workTaskSpareStream = await workTaskSpareForm.OpenAsync(FileAccess.ReadWrite);
        document.AppendFile(workTaskSpareStream);
      }

      // Flattening runs after the appends, so it acts on the combined document.
      if (options.FlattenFields)
        document.FlattenFormFields();

      // The merged output goes to a new GUID-named file rather than overwriting any of the input
      // forms.
      var mergedDocument = await CreateTemporaryFileAsync();

      using var outputStream = await mergedDocument.OpenAsync(FileAccess.ReadWrite);
      {
        if (options.SecurityOptions != null)
        {
          Logger.Info((GetType().Name) + ": Securing Pdf...");
          // SecurePdf writes the document to outputStream in place of Save.
          document.SecurePdf(options.SecurityOptions, outputStream);
        }
        else
        {
          document.Save(outputStream);
        }

        // Flushes before the stream is disposed and the file is returned.
        await outputStream.FlushAsync();
      }

      return mergedDocument;
    }
  }
}
