/*
 * Renders the work-task-spare list template entirely through PdfTemplateListRendererBaseUpdated,
 * adding nothing of its own.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
  public class PdfWorkTaskSpareTemplateRenderer : PdfTemplateListRendererBaseUpdated<WorkTaskSpare>
  {
  }
}
