/*
 * Submits a work order as completed. The status change to Completed is checked first, and progress
 * on and off events wrap the submission. A GPS position is looked up only if the caller did not
 * supply one. The position is passed to the offline store as well-known text, and the result
 * returns the notification together with the position used.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using Plugin.Geolocator.Abstractions;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
	public class SubmitCommandContext
	{
		public SubmitCommandContext(WorkOrder workOrder)
		{
			WorkOrder = workOrder;
		}

		public SubmitCommandContext(int userProfileConnectionId, WorkOrder workOrder, Position gpsPosition)
		{
			WorkOrder = workOrder;
			GpsPosition = gpsPosition;
			UserProfileConnectionId = userProfileConnectionId;
		}

		public Position GpsPosition { get; }
		public WorkOrder WorkOrder { get; }
		public int UserProfileConnectionId { get; }
	}

	public class SubmitCommandResult : ApplicationCommandResult
	{
		public Position GpsPosition { get; set; }
	}

	public class SubmitCommand : ISubmitCommand
	{
		private readonly ILocationHelper _locationHelper;
		private readonly IOfflineStore _offlineStore;

		public SubmitCommand(
			IOfflineStore offlineManager,
			ILocationHelper locationHelper)
		{
			_offlineStore = offlineManager;
			_locationHelper = locationHelper;
		}

		public async Task<SubmitCommandResult> ExecuteAsync(SubmitCommandContext context)
		{
			var position = context.GpsPosition;
			var notification = Notification.Success();
			// When the status change is not allowed, nothing is submitted and the validator's
			// notification is returned with the caller's position.
			var isValidToSubmit = WorkOrderStatusValidator.CanChangeStatus(context.WorkOrder.MobileStatus, MobileStatus.Completed, notification);

			if (isValidToSubmit)
			{
				Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

				try
				{
					await Insights.Track("SubmitFeedback", null);

					if (position == null)
					{
						position = await _locationHelper.FindCurrentGpsPositionAsync(GeolocationAccuracy.High);
					}

					// A null position, when no fix was found, is submitted as null text.
					var serialisedLocation = position?.ToWellKnownText();
					notification = await _offlineStore.WorkOrders.SubmitAsync(context.WorkOrder.Id.Value, serialisedLocation);
				}
				catch (MxpException e)
				{
					notification = Notification.Failure(e.Message);
				}
				finally
				{
					// Always ends the progress indication, whether the submission succeeded or
					// failed.
					Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
				}
			}

			return new SubmitCommandResult { Notification = notification, GpsPosition = position };
		}
	}
}
