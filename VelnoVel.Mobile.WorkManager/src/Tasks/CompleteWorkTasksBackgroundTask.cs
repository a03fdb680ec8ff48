/*
 * Marks a chosen set of a work order's main tasks and subtasks as complete in the offline store on
 * a thread-pool thread, then reports the outcome by publishing a CompleteWorkTasksCompletedEvent.
 * StartAsync fetches the order's tasks, keeps the ones named in the context and passes them to
 * CompleteTasksAsync. That method sets completion fields, validates each task, stores validation
 * failures as errors, clears old task-level errors through DeleteWorkTaskErrorsAsync and saves the
 * valid tasks. One Notification is passed through every step, and each store step runs only while
 * it holds no errors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public class CompleteWorkTasksBackgroundTask : IApplicationBackgroundTask<CompleteWorkTasksBackgroundTaskContext>
    {
        #region Providers

        private CompleteWorkTasksBackgroundTaskContext _currentContext;
        private readonly IOfflineStore _offlineStore;

        /// <summary>
        /// Non-null only from the start of a run until just before its result is published, so
        /// other threads can see which work order is being completed.
        /// </summary>
        public CompleteWorkTasksBackgroundTaskContext CurrentContext
        {
            get
            {
                lock (_lock)
                {
                    return _currentContext;
                }
            }
            private set
            {
                lock (_lock)
                {
                    _currentContext = value;
                }
            }
        }

        #endregion

        #region Fields

        private readonly object _lock = new object();

        #endregion

        #region Constructors

        public CompleteWorkTasksBackgroundTask(IOfflineStore offlineStore)
        {
            _offlineStore = offlineStore;
        }

        #endregion

        #region Methods

        public async Task StartAsync(CompleteWorkTasksBackgroundTaskContext context)
        {
            await Task.Run(async () =>
            {
                // When the store or its task repository is missing, nothing runs, CurrentContext
                // is left unchanged and no completion event is published.
                if (_offlineStore != null && _offlineStore.WorkTasks != null)
                {
                    CurrentContext = context;
                    var results = new Notification();
                    List<WorkTask> latestWorkOrderTasks = null;

                    // A fetch error lands in results, which skips completion but still lets the
                    // event below go out with a null task list.
                    var workOrderTasks = await _offlineStore.WorkTasks.FetchTasksAsync(context.WorkOrder.Id.Value, results);
                    if (results.IsValid())
                    {
                        // Keeps only fetched tasks whose Id is in context.WorkTaskIds; requested
                        // ids with no matching task are dropped, though the log text counts all
                        // requested ids.
                        var selectedTasks = workOrderTasks.Where(x => context.WorkTaskIds.Any(y => y == x.Id)).ToList();
                        var taskDescription = "Complete Work Tasks BackgroundTask: WorkOrder [" + context.WorkOrder.Code + "] for " + context.WorkTaskIds.Count + " tasks";
                        try
                        {
                            Mxp.Logger.Info(taskDescription + " - START");
                            latestWorkOrderTasks = await CompleteTasksAsync(context, selectedTasks, results);
                            Mxp.Logger.Info(taskDescription + " - DONE");
                        }
                        catch (Exception ex)
                        {
                            Mxp.Logger.Info(ex, taskDescription + " - FAILED");
                            // An exception from CompleteTasksAsync becomes a notification item, so
                            // listeners learn of it and latestWorkOrderTasks stays null.
                            results.Add(new NotificationItem(ex.Message));
                        }
                    }

                    CurrentContext = null;
                    // Published whether or not the run succeeded; success shows as valid results
                    // with a non-null task list.
                    Mxp.Messenger.Publish(new CompleteWorkTasksCompletedEvent(this, new CompleteWorkTasksCompletedEventArgs(context.WorkOrder, latestWorkOrderTasks, results)));
                }
            }).ConfigureAwait(false);
        }

        public Task StartAsync(CompleteWorkTasksBackgroundTaskContext context, CancellationToken cancellationToken)
        {
            throw new NotImplementedException("This Background Task can not be cancelled and must run to completion.");
        }

        private async Task<List<WorkTask>> CompleteTasksAsync(CompleteWorkTasksBackgroundTaskContext context, List<WorkTask> selectedTasks, Notification results)
        {
            List<WorkTask> latestWorkOrderTasks = null;
            var workTasksToSave = new List<WorkTask>();

            // Only main tasks and subtasks whose IsComplete is not already true are changed; other
            // selected tasks stay as they are.
            var mainTasksAndSubTasks = selectedTasks.Where(x => x.IsMainTask || x.IsSubTask).Where(x => x.IsComplete != true).ToList();

            // Set Complete Status and Validate
            var errorsByTask = new Dictionary<int, string>();
            foreach (var task in mainTasksAndSubTasks)
            {
                task.IsComplete = true;
                task.InspectionPassed = true;

                // An existing CompletedOn is kept. Otherwise, if the work order was completed at
                // 10:00, the task gets 10:00; if the order has no completion time, it gets the
                // current system time.
                if (!task.CompletedOn.HasValue)
                {
                    if (context.WorkOrder.CompletedOn.HasValue)
                    {
                        task.CompletedOn = context.WorkOrder.CompletedOn;
                    }
                    else
                    {
                        task.CompletedOn = SystemTime.Now();
                    }
                }

                var taskResults = new Notification();
                if (Validation.Instance.TryValidate(new ValidationContext(task), taskResults))
                {
                    workTasksToSave.Add(task);
                }
                else
                {
                    // The task is not saved, but its in-memory fields stay changed. Validation
                    // failures never go into results, so valid tasks in the same batch are still
                    // saved. A repeated task Id makes Add throw, and StartAsync catches that.
                    errorsByTask.Add(task.Id.Value, taskResults.ToStringWithLineFeeds());
                }
            }

            // Notify of validation results
            foreach (var errorDataByTask in errorsByTask)
            {
                var errorPath = ErrorPathBuilder.ForTask(context.WorkOrder.UserProfileConnectionId, context.WorkOrder.Id.Value, errorDataByTask.Key);
                // Only problems returned by the error save go into results, and any of them stops
                // the delete and save steps below.
                results.AddRange(await _offlineStore.Errors.SaveErrorAsync(errorPath, ErrorType.Validation, errorDataByTask.Value));
            }

            // Save offline Tasks and delete task errors
            if (workTasksToSave.Count > 0)
            {
                // Correctly set IsReadingRequired, IsMainTask and InspectionPassed flags prior to save
                foreach (var task in workTasksToSave)
                {
                    task.UpdateIsReadingRequiredMainTaskInspectionPassed();
                }

                if (results.IsValid())
                {
                    // Old task-level validation errors for the tasks being saved are removed
                    // first, and the tasks are saved only if that removal reported no problems.
                    results.AddRange(await DeleteWorkTaskErrorsAsync(context.WorkOrder, workTasksToSave));
                }

                if (results.IsValid())
                {
                    results.AddRange(await _offlineStore.WorkTasks.SaveOfflineTasksAsync(workTasksToSave));
                }
            }

            // Retrieve the latest state from DB
            if (results.IsValid())
            {
                // Re-reads the order's tasks so the event carries stored state; the list stays
                // null whenever an earlier step added an error.
                latestWorkOrderTasks = await _offlineStore.WorkTasks.FetchTasksAsync(context.WorkOrder.Id.Value, results, true);
            }

            return latestWorkOrderTasks;
        }

        /// <summary>
        /// Returns its own Notification with fetch and delete problems, which the caller merges
        /// into the run's results.
        /// </summary>
        private async Task<Notification> DeleteWorkTaskErrorsAsync(WorkOrder workOrder, List<WorkTask> workTasks)
        {
            var results = new Notification();

            // Get a list of task level major validation errors
            var errors = (await _offlineStore.Errors.FetchErrorsAsync(workOrder.Id.Value, results)).Where(x => x.WorkTaskId.HasValue && !x.WorkTaskLabourId.HasValue && !x.WorkTaskSpareId.HasValue && !x.DocumentId.HasValue && x.ErrorType == ErrorType.Validation);

            var errorIdHashSet = new HashSet<int>();

            // Keeps only errors whose WorkTaskId matches a task being saved; the set holds each
            // error id once, and an empty set skips the delete call.
            foreach (var taskError in errors)
            {
                if (workTasks.Any(x => x.Id == taskError.WorkTaskId))
                {
                    errorIdHashSet.Add(taskError.Id.Value);
                }
            }

            // Delete the Errors
            var errorsToDeleteIds = errorIdHashSet;
            if (errorsToDeleteIds.Count > 0)
            {
                results.AddRange(await _offlineStore.Errors.DeleteErrorsWithoutRaisingEventAsync(errorsToDeleteIds));
            }

            return results;
        }
        #endregion
    }
}
