/*
 * Builds a confirmation text that summarises offline work order changes. Each change log entry is
 * classified by which of its id fields are set, and each category is counted. One line per
 * non-zero count is then appended under a header. The context carries the entries and a flag that
 * picks the delete or undo header. An empty entry list yields only the no-offline-changes text.
 * Execute checks the context for null and hands off to the private builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class BuildOfflineChangesSummaryCommandContext
    {
        /// <summary>
        /// A null list is rejected by Check.ArgumentNotNull. An empty list is allowed and produces
        /// the no-changes message.
        /// </summary>
        public BuildOfflineChangesSummaryCommandContext(List<WorkOrderChangeLogEntry> workOrderChanges, bool itemWillBeDeleted)
        {
            Check.ArgumentNotNull(workOrderChanges);
            WorkOrderChanges = workOrderChanges;
            ItemWillBeDeleted = itemWillBeDeleted;
        }
        
        public bool ItemWillBeDeleted { get; }

        public List<WorkOrderChangeLogEntry> WorkOrderChanges { get; }

    }
    
    public class BuildOfflineChangesSummaryCommand : IBuildOfflineChangesSummaryCommand
    {
      
        public BuildOfflineChangesSummaryCommand()
        {                
        }
        public string Execute(BuildOfflineChangesSummaryCommandContext context)
        {
            Check.ArgumentNotNull(context);

            string result = GetWorkOrderOfflineChangesSummary(context);
            return result;
         
        }

        private string GetWorkOrderOfflineChangesSummary(BuildOfflineChangesSummaryCommandContext context)
        {

            using (new Measure("Building work order offline changes summary...", VelnoVel.Core.Logging.LogLevel.Trace))
            {
                List<WorkOrderChangeLogEntry> changes = context.WorkOrderChanges;

                // Work-order-level entries have no task, labour, spare, document or downtime id.
                // They are counted by distinct WorkOrderId, so three edits to one work order count
                // as 1, while every other category counts entries.
                int changedWorkOrderCount = changes
                    .Where(
                        x =>
                            x.TaskId == null && x.TaskLabourId == null && x.TaskSpareId == null &&
                            x.DocumentId == null && x.WorkOrderDowntimeId == null).Select(x => x.WorkOrderId).Distinct().Count();

                // Task entries have TaskId set and no labour, spare or document id.
                // WorkOrderDowntimeId is not checked, so an entry carrying both TaskId and a
                // downtime id is counted here and also as downtime.
                int changedTaskCount = changes.Count(x =>
                        x.TaskId != null && x.TaskLabourId == null && x.TaskSpareId == null &&
                        x.DocumentId == null);

                // Labour entries need TaskLabourId and no spare or document id. TaskId is not
                // checked here.
                int changedLabourCount = changes.Count(x =>
                        x.TaskLabourId != null && x.TaskSpareId == null && x.DocumentId == null);
                
                // Documents on the work order itself: DocumentId is set and task, labour and spare
                // ids are empty. The downtime id is not checked.
                int changedDocumentCount = changes.Count(x =>
                        x.TaskId == null && x.TaskLabourId == null && x.TaskSpareId == null &&
                        x.DocumentId != null);

                // Spare entries mirror labour: TaskSpareId is set, and labour and document ids are
                // empty.
                int changedSpareCount = changes.Count(x =>
                       x.TaskSpareId != null && x.TaskLabourId == null && x.DocumentId == null);

                // Downtime entries are matched on WorkOrderDowntimeId with no labour, spare or
                // document id. TaskId may be set.
                int changedDowntimeCount = changes.Count(x =>
                    x.TaskLabourId == null && x.TaskSpareId == null &&
                    x.DocumentId == null && x.WorkOrderDowntimeId != null);

                // The header is followed by a blank line. For example, ItemWillBeDeleted true with
                // one task entry and two spare entries gives the delete header, a blank line, "1 "
                // plus TaskSingle, "2 " plus SpareRecordPlural, a blank line, then AreYouSure.
                string message = (context.ItemWillBeDeleted ? AppResources.DeleteChangesSummaryHeader : AppResources.UndoChangesSummaryHeader) + Environment.NewLine + Environment.NewLine;

                if (changes.Any())
                {
                    // Each category adds a line only when its count is non-zero. It uses the
                    // singular resource for exactly 1 and the plural resource for more than 1.
                    if (changedWorkOrderCount == 1)
                    {
                        message += $"{changedWorkOrderCount} {AppResources.WorkOrderSingle}" + Environment.NewLine;
                    }
                    else if (changedWorkOrderCount > 1)
                    {
                        message += $"{changedWorkOrderCount} {AppResources.WorkOrderPlural}" + Environment.NewLine;
                    }

                    if (changedTaskCount == 1)
                    {
                        message += $"{changedTaskCount} {AppResources.TaskSingle}" + Environment.NewLine;
                    }
                    else if (changedTaskCount > 1)
                    {
                        message += $"{changedTaskCount} {AppResources.TaskPlural}" + Environment.NewLine;
                    }

                    if (changedLabourCount == 1)
                    {
                        message += $"{changedLabourCount} {AppResources.LabourRecordSingle}" + Environment.NewLine;
                    }
                    else if (changedLabourCount > 1)
                    {
                        message += $"{changedLabourCount} {AppResources.LabourRecordPlural}" + Environment.NewLine;
                    }

                    if (changedSpareCount == 1)
                    {
                        message += $"{changedSpareCount} {AppResources.SpareRecordSingle}" + Environment.NewLine;
                    }
                    else if (changedSpareCount > 1)
                    {
                        message += $"{changedSpareCount} {AppResources.SpareRecordPlural}" + Environment.NewLine;
                    }

                    if (changedDocumentCount == 1)
                    {
                        message += $"{changedDocumentCount} {AppResources.WorkOrderDocumentSingle}" + Environment.NewLine;
                    }
                    else if (changedDocumentCount > 1)
                    {
                        message += $"{changedDocumentCount} {AppResources.WorkOrderDocumentPlural}" + Environment.NewLine;
                    }

                    if (changedDowntimeCount == 1)
                    {
                        message += $"{changedDowntimeCount} {AppResources.WorkOrderDowntimeSingle}" + Environment.NewLine;
                    }
                    else if (changedDowntimeCount > 1)
                    {
                        message += $"{changedDowntimeCount} {AppResources.WorkOrderDowntimePlural}" + Environment.NewLine;
                    }
                    
                    // The closing question is added whenever entries exist. An entry that fits no
                    // category, such as one with both TaskLabourId and TaskSpareId set, still
                    // reaches this point, so the text can hold only the header and the question.
                    message += Environment.NewLine + AppResources.AreYouSure;
                }
                else
                {
                    // Replaces the header entirely rather than appending to it.
                    message = AppResources.NoOfflineChanges;
                }

                return message;
            }
        }
    }
}
