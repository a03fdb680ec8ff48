/*
 * Renders the work-task list template entirely through PdfTemplateListRendererBaseUpdated, adding
 * nothing of its own.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
  public class PdfWorkTaskTemplateRenderer : PdfTemplateListRendererBaseUpdated<WorkTask>
  {
  }
}
