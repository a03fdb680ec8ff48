/*
 * Renders a work order asynchronously into a PDF file, using the document content, the template
 * mappings and the render options, and takes a Notification for results.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
    public interface IPdfWorkOrderWithDetailsRenderer
    {
        Task<IFile> RenderAsync(DocumentContent workOrderDocumentContent, WorkOrder workOrder, ITemplateMappingRegistry templateMappings, PdfTemplateRenderOptions options, Notification results);
    }
}
