/*
 * Provides extension helpers for an operation context whose data is a WorkManagerContext, plus
 * small string and notification helpers. HandleOperationException turns a failed online call into
 * one notification item, and on an HTTP 401 it also invalidates the user profile connection.
 * SaveAsync writes the context's login state and auth tokens back into a user profile connection
 * and saves it through a resolved command. It then calls SaveAuthenticationErrorsAsync and merges
 * both results into one notification.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;

using MvvmCross;
using MvvmCross.Plugin.Messenger;

using Plugin.Media.Abstractions;

using VelnoVel.Core;

using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;

using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.Plugins.Network.Http;

using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager
{
	public static class GeneralExtensions
	{
		public static string ToStringWithLineFeeds(this Notification notification)
		{
			// The items are joined with CRLF, and any trailing CR or LF is trimmed. A null
			// notification yields null.
			var crlf = new[] {'\r', '\n'};
			return notification?.ToString(new string(crlf))?.TrimEnd(crlf);
		}

		public static AuthOperation AsAuthOperation(this IOperationContext<WorkManagerContext> operation)
		{
			return new AuthOperation(operation.Data);
		}

		public static void HandleOperationException(this  IOperationContext<WorkManagerContext> context, string operation, Exception exception, Notification results)
		{
			// The failure is logged before it is classified, so every exception is recorded
			// whatever message it produces.
			Logger.Warn(exception, $"{operation} Online call to {context.Data.ServerUrl} failed");

			if (exception is MxpRestResponseException mxpRestResponseException)
			{
				// On a 401 the connection is invalidated, and a fixed localized message replaces
				// the server's own notification.
				if (mxpRestResponseException.Response.StatusCode == HttpStatusCode.Unauthorized)
				{
					context.Data.InvalidateUserProfileConnection();

					results.Add(new NotificationItem($"{AppResources.SyncProgressStatusFailed} - {AppResources.Unauthorised}"));
				}
				else
				{
					results.Add(new NotificationItem(mxpRestResponseException.Notification.ToString()));
				}
			}
			else
			{
				results.Add(new NotificationItem(exception.Message));
			}
		}

		public static async Task<Notification> SaveAsync(this IOperationContext<WorkManagerContext> operation, UserProfileConnection userProfileConnection)
		{
			var results = new Notification();

			// When the context was not updated, nothing is saved and an empty notification is
			// returned.
			if (operation.Data.ContextUpdated)
			{
				userProfileConnection.IsLoggedIn = operation.Data.UserProfileConnectionValid;
				userProfileConnection.AuthAccessToken = operation.Data.AuthAccessToken;
				userProfileConnection.AuthRefreshToken = operation.Data.AuthRefreshToken;
				userProfileConnection.AuthTokenType = operation.Data.AuthTokenType;
				userProfileConnection.SyncProfileUrl = operation.Data.UserProfileConnectionSyncProfileUrl;

				var setupProfileCommandResult = await Mxp.IoC.Resolve<ISaveUserProfileConnectionCommand>().ExecuteAsync(
					new SaveUserProfileCommandContext(
						userProfileConnection, 
						false, 
						false, 
						operation.Data.ProfileUpdated, 
						operation.Data.InitialSync));
				results.AddRange(setupProfileCommandResult.Notification);

				// Authentication errors are checked only after the profile save, and their
				// notifications are appended to the same results.
				results.AddRange(await operation.SaveAuthenticationErrorsAsync());
			}

			return results;
		}

		public static async Task<Notification> SaveAuthenticationErrorsAsync(this IOperationContext<WorkManagerContext> operation)
		{
			var results = new Notification();

			var offlineStore = Mxp.IoC.Resolve<IOfflineStore>();

			// Failures while fetching are added to results, which makes IsValid false and skips
			// the save below.
			var errors = await offlineStore.Errors.FetchErrorsAsync(ErrorPathBuilder.ForAuthentication(
					operation.Data.UserProfileConnectionId
				), 
				results
			);

			// An invalid-session error is stored only when none is already recorded for this
			// connection. Repeated calls therefore don't add duplicates.
			if (results.IsValid() && !operation.Data.UserProfileConnectionValid && errors.Count == 0)
			{
				await offlineStore.Errors.SaveErrorAsync(
					ErrorPathBuilder.ForAuthentication(operation.Data.UserProfileConnectionId), 
					ErrorType.DownloadSave, 
					AppResources.InvalidUserSession);
			}

			return results;
		}

		public static string ReplaceUrlParameters(this string url, Dictionary<string, string> parameters)
		{
			var resultUrl = url;
			foreach (var parameter in parameters)
			{
				// Each {key} placeholder becomes key=value, not the bare value, and values are not
				// URL-encoded. For example, "list?{page}" with page=2 gives "list?page=2".
				resultUrl = resultUrl.Replace(
					$"{{{parameter.Key}}}",
					$"{parameter.Key}={parameter.Value}");
			}

			return resultUrl;
		}
	}
}
