/*
 * Builds a plain-text summary of a work order's offline change log for use as a message.
 * ExecuteAsync loads the order's tasks, labour, spares and change log entries from the offline
 * store. It then writes one block per entry: the change type, the converted date, and the related
 * document name, task code, staff name or spare item code when the entry refers to one. Fetch
 * errors collect in a single Notification, which ends the loop and is returned in the result with
 * the text and the number of log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Carries the built message, the count of change log entries and the Notification holding any
    /// fetch errors.
    /// </summary>
    public class CreateChangelogMessageCommandResult : ApplicationCommandResult
    {
        public CreateChangelogMessageCommandResult(string message, int changeCount, Notification results) : base(results)
        {
            Message = message;
            ChangeCount = changeCount;
        }

        public int ChangeCount { get; }
        public string Message { get; }
    }

    public class CreateChangelogMessageCommand : ICreateChangelogMessageCommand
    {
        private readonly IOfflineStore _offlineStore;

        public CreateChangelogMessageCommand(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
        }

        public async Task<CreateChangelogMessageCommandResult> ExecuteAsync(WorkOrder workOrder)
        {
            var results = new Notification();
            // Tasks, labour and spares are loaded once up front so each entry can be resolved by
            // id in memory; workOrder.Id must have a value.
            List<WorkTask> workTasks = await _offlineStore.WorkTasks.FetchTasksAsync(workOrder.Id.Value, results, true).ConfigureAwait(continueOnCapturedContext: false);
            List<WorkTaskLabour> workTaskLabour = await _offlineStore.WorkTaskLabour.FetchWorkTaskLabourByWorkOrderAsync(workOrder.Id.Value, results).ConfigureAwait(continueOnCapturedContext: false);
            List<WorkTaskSpare> workTaskSpares = await _offlineStore.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(workOrder.Id.Value, results).ConfigureAwait(continueOnCapturedContext: false);
            List<WorkOrderChangeLogEntry> workOrderChangeLogEntries = await _offlineStore.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value);

            StringBuilder stringBuilder = new StringBuilder();

            foreach (WorkOrderChangeLogEntry changeLogEntry in workOrderChangeLogEntries)
            {
                // Once any fetch has recorded an error, no further entries are written, though
                // ChangeCount still reports every entry fetched.
                if (!results.IsValid())
                    break;

                stringBuilder.AppendLine($"{AppResources.LabelChange}: {ChangeTypeStrings.Lookup(changeLogEntry.Change)}");
                stringBuilder.AppendLine($"{AppResources.LabelDate}: {new MobileTimeConverter().Convert(changeLogEntry.ChangeDate, typeof(DateTime?), null, System.Globalization.CultureInfo.CurrentUICulture)}");
                if (changeLogEntry.DocumentId.HasValue)
                {
                    var document = await _offlineStore.Documents.FetchWorkOrderDocumentAsync(changeLogEntry.DocumentId.Value, results).ConfigureAwait(continueOnCapturedContext: false);
                    if (results.IsValid())
                        stringBuilder.AppendLine($"{AppResources.LabelDocument}: {document.Name}");
                }
                if (changeLogEntry.TaskId.HasValue)
                {
                    // First throws if no loaded task has the entry's TaskId; the same holds for
                    // the labour and spare lookups below.
                    stringBuilder.AppendLine($"{AppResources.LabelTask}: {workTasks.First(x => x.Id == changeLogEntry.TaskId).AssetTaskCode }");
                }
                if (changeLogEntry.TaskLabourId.HasValue)
                {
                    var taskLabour = workTaskLabour.First(x => x.Id == changeLogEntry.TaskLabourId);
                    stringBuilder.AppendLine($"{AppResources.LabelLabour}: {taskLabour.StaffMemberFirstName} {taskLabour.StaffMemberLastName }");
                }
                if (changeLogEntry.TaskSpareId.HasValue)
                {
                    WorkTaskSpare taskSpare = workTaskSpares.First(x => x.Id == changeLogEntry.TaskSpareId);
                    stringBuilder.AppendLine($"{AppResources.LabelSpare}: {taskSpare.ItemCode }");
                }
                // A blank line separates one entry's block from the next.
                stringBuilder.AppendLine(string.Empty);
            }
            return new CreateChangelogMessageCommandResult(stringBuilder.ToString(), workOrderChangeLogEntries.Count, results);
        }
    }
}
