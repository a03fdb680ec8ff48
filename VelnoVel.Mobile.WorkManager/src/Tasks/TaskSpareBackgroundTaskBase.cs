/*
 * Runs a spare update as a background task. StartAsync records the context and fetches the
 * context's spares from the offline store. Only if that fetch added no errors does it pass each
 * spare through the subclass's filter and update, validate it, and then save it or store its
 * validation error. All outcomes go into one shared Notification, which the subclass receives with
 * a saved-count message in OnBackgroundTaskCompleted before the context is cleared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
	public abstract class TaskSpareBackgroundTaskBase<TContext> : IApplicationBackgroundTask<TContext> where TContext : TaskSparesBackgroundTaskContext
	{
		/// <summary>
		/// Guards CurrentContext, which is set and cleared on the thread-pool thread but is public
		/// and can be read from other threads.
		/// </summary>
		private readonly object _lock = new object();
		private TContext _currentContext;
		private readonly IOfflineStore _offlineStore;

		protected TaskSpareBackgroundTaskBase(IOfflineStore offlineStore)
		{
			_offlineStore = offlineStore;
		}

		public TContext CurrentContext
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


		public async Task StartAsync(TContext context)
		{
			await Task.Run(async () =>
			{
				CurrentContext = context;
				string updateMessage = null;
				var results = new Notification();

				var workTaskSpares = await _offlineStore.WorkTaskSpares.FetchWorkTaskSparesByIdsAsync(context.WorkTaskSpareIds, results);

				if (results.IsValid())
				{
					Mxp.Logger.Info(LogMessage + " - START");
					updateMessage = await UpdateSparesAsync(workTaskSpares, results);
					Mxp.Logger.Info(LogMessage + " - DONE");
				}

				// Called even when the fetch failed, with a null message. It runs before
				// CurrentContext is cleared, so the subclass can still read the work order.
				OnBackgroundTaskCompleted(results, updateMessage);

				CurrentContext = null;
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// This overload always throws, so callers must use the overload without a token.
		/// </summary>
		public Task StartAsync(TContext context, CancellationToken cancellationToken)
		{
			throw new NotImplementedException("This Background Task can not be cancelled and must run to completion.");
		}

		protected abstract Func<WorkTaskSpare, bool> Filter { get; }

		protected abstract string LogMessage { get; }

		protected abstract string MessageCountFormatString { get; }

		protected abstract Action<WorkTaskSpare> UpdateSpare { get; }

		private async Task DeleteSpareErrors(WorkTaskSpare spare, Notification results)
		{
			var errorPath = ErrorPathBuilder.ForTaskSpare(CurrentContext.WorkOrder.UserProfileConnectionId, CurrentContext.WorkOrder.Id.Value, spare.Id.Value);

			results.AddRange(await _offlineStore.Errors.DeleteErrorsAsync(errorPath, ErrorType.Validation));
		}

		protected abstract void OnBackgroundTaskCompleted(Notification results, string updateMessage);

		private async Task<bool> SaveSpareAsync(WorkTaskSpare spare, Notification results)
		{
			var saveResults = await _offlineStore.WorkTaskSpares.SaveWorkTaskSpareOfflineChangeAsync(spare);

			results.AddRange(saveResults);

			return saveResults.IsValid();
		}

		private async Task SaveValidationErrorAsync(WorkTaskSpare spare, Notification results, Notification validationResults)
		{
			var errorPath = ErrorPathBuilder.ForTaskSpare(CurrentContext.WorkOrder.UserProfileConnectionId, CurrentContext.WorkOrder.Id.Value, spare.Id.Value);

			results.AddRange(await _offlineStore.Errors.SaveErrorAsync(errorPath, ErrorType.Validation, validationResults.ToStringWithLineFeeds()));
		}

		/// <summary>
		/// Returns true only when the spare passed the filter, validated and saved. A filtered-out
		/// spare returns false without touching the store. A valid spare first has its earlier
		/// validation errors deleted, so a corrected spare no longer carries them.
		/// </summary>
		private async Task<bool> UpdateSpareAsync(WorkTaskSpare spare, Notification results)
		{
			bool valid = false;

			if (Filter(spare))
			{
				UpdateSpare(spare);

				var validationResults = new Notification();

				valid = Validation.Instance.TryValidate(new ValidationContext(spare), validationResults, true);

				if (valid)
				{
					await DeleteSpareErrors(spare, results);
					valid = await SaveSpareAsync(spare, results);
				}
				else
				{
					await SaveValidationErrorAsync(spare, results, validationResults);
				}
			}

			return valid;
		}

		private async Task<string> UpdateSparesAsync(ICollection<WorkTaskSpare> spares, Notification results)
		{
			int savedCount = 0;

			foreach (var spare in spares)
			{
				var success = await UpdateSpareAsync(spare, results);

				if (success)
					savedCount++;
			}

			// The format string gets the saved and total counts. With three fetched spares where
			// one is filtered out, one fails validation and one saves, it receives 1 and 3.
			return string.Format(CultureInfo.CurrentUICulture, MessageCountFormatString, savedCount, spares.Count);
		}

	}
}
