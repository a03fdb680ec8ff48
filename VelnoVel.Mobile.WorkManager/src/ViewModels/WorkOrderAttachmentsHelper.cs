/*
 * Lets the user attach a picked file, a picked photo or a camera photo to one work order, or save
 * a photo into temporary storage instead. Each picked result goes through ValidateFilePickResult,
 * and camera shots go straight to ValidateFileAttachmentAsync. Both check the file against the
 * file-store settings fetched for the user profile connection: the maximum size and the allowed
 * MIME types or extensions. Accepted content either becomes a work order document through the
 * offline store, with a toast on success or a warning alert on failure, or is written by the file
 * repository to the temp location and described by a TemporaryFileInfo. Progress on/off events are
 * published on the messenger around the slow work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Plugin.Media.Abstractions;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Extensions;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	public class WorkOrderAttachmentsHelper : IWorkOrderAttachmentsHelper
	{
		public IAppPermissions AppPermissions { get; }
		public INotificationService Notifications { get; }
		public IOfflineStore OfflineStore { get; }
		/// <summary>
		/// The work order that every document is created against; its Code also prefixes camera
		/// photo file names.
		/// </summary>
		public WorkOrder WorkOrder { get; }

		private readonly IFileRepository _fileRepository;

		public WorkOrderAttachmentsHelper (IOfflineStore offlineStore,
			INotificationService notifications,
			WorkOrder workOrder,
			IAppPermissions appPermissions,
			IFileRepository fileRepository) {
			OfflineStore = offlineStore;
			Notifications = notifications;
			WorkOrder = workOrder;
			AppPermissions = appPermissions;
			_fileRepository = fileRepository;
		}

		/// <summary>
		/// Treats the result as a back-out only when all three hold: it was cancelled, it has zero
		/// size and it has no MIME type.
		/// </summary>
		private static bool UserTappedBackWithoutSelectingFile (IFilePickerResult pickerResult) {
			// Try to figure out if the user tapped 'back' and received an empty result
			return pickerResult.TaskResult == DeviceTaskResult.Cancelled && pickerResult.Size == 0 && string.IsNullOrEmpty(pickerResult.MimeType);
		}

		/// <summary>
		/// True when any one of these holds: no file, zero length or no extension.
		/// </summary>
		private static bool UserTappedBackWithoutTakingPhoto (MediaFile? mediaFile, long length, string? extension) {

			return mediaFile == null || length == 0 || string.IsNullOrEmpty(extension);
		}

		private async Task CreateWorkOrderDocumentFromContent (Stream content, string contentName) {
			Mxp.Logger.Debug("DetailsViewModel: Creating Document from content {0}", contentName);
			Notification results = Notification.Success();
			// The creation reports problems into results, which then chooses between the toast
			// (document name plus the "added" text) and a warning alert built from the collected
			// messages.
			WorkOrderDocument workOrderDocument = await OfflineStore.Documents.CreateWorkOrderDocumentAsync(WorkOrder, contentName, content, results, true);
			if(results.IsValid()) {
				var toastNotification = new ToastNotification(workOrderDocument.Name + " " + AppResources.Added);
				await Notifications.ShowToastAsync(toastNotification);
			} else {
				var alert = Alert.WithSeverity(results.ToString(), AlertSeverity.Warning);
				await Notifications.ShowNotificationAsync(alert);
			}
		}

		private async Task OnPictureSelected (MediaFile? mediaFile) {
			Mxp.Logger.Debug("Camera Picture Selected");

			// Determine if the file is available to be loaded from disk. It may be preview content
			if(mediaFile?.GetStream() is not Stream content) {
				return;
			}

			// Uses the "hh" 12-hour format with no AM/PM marker, so 03:04:05 and 15:04:05 give the
			// same digits. The extension is always .jpg whatever the camera wrote.
			var filename = $"{WorkOrder.Code}_{SystemTime.LocalNow().ToString("yyyyMMddhhmmss")}{".jpg"}";
			await CreateWorkOrderDocumentFromContent(content, filename);
		}

		private async Task ShowAlertAsync(Alert alert) {
			await Notifications.ShowNotificationAsync(alert);
		}

		/// <summary>
		/// Adds its messages to the caller's results and returns results.IsValid(), so messages
		/// already in results also make it return false.
		/// </summary>
		private async Task<bool> ValidateFileAttachmentAsync (int userProfileConnectionId, string? extension, string? mimeType, long size, Notification results) {

			FileStoreSettings? fs = await OfflineStore.Settings.FetchFileStoreSettingsAsync(userProfileConnectionId, results);
			if(fs == null) {
				results.Add(new NotificationItem(AppResources.CouldNotRetrieveFileStoreSettings));
			} else {
				// The limit is in KB, so it is multiplied to bytes. For example, 2048 KB allows up
				// to 2,097,152 bytes, and the message shows 2048 / 1024 = 2. With a limit of 0,
				// any non-empty file fails and the message shows 0.
				if(size > fs.MaximumFileSizeKb * 1024) {
					var sz = fs.MaximumFileSizeKb > 0 ? Math.Round(fs.MaximumFileSizeKb / 1024m, 2) : 0;
					results.Add(new NotificationItem(string.Format(System.Globalization.CultureInfo.InvariantCulture, AppResources.FileSizeNotAllowed, sz)));
				}

				string? extensionWithoutDot = extension?.TrimStart('.');
				// Try to determine if the mime type is allowed
				FileType? ft = fs.FileTypes.FirstOrDefault(x => x.MimeType.ToUpper().Equals(mimeType?.ToUpper(), StringComparison.Ordinal));
				// Next check if the file extension is allowed
				FileType? fe = fs.FileTypes.FirstOrDefault(x => x.Extension.TrimStart('.').ToUpper().Equals(extensionWithoutDot?.ToUpper(), StringComparison.Ordinal));
				if(ft == null && fe == null) {
					results.Add(new NotificationItem(string.Format(System.Globalization.CultureInfo.InvariantCulture, AppResources.FileTypeNotAllowed, extensionWithoutDot)));

					IEnumerable<string>? fileTypes = fs.FileTypes?.Select(x => x.Extension).ToList();
					// Joins the allowed extensions with spaces, for example ".pdf .jpg". The "no
					// file types" text is used when the list is empty.
					string? types = fileTypes != null && fileTypes.Count() > 0 ? fileTypes.Aggregate((seed, ext) => seed + " " + ext) : AppResources.NoFileTypesAllowed;
					results.Add(new NotificationItem(AppResources.AllowedFileTypes + types));
				}
			}

			return results.IsValid();
		}

		/// <summary>
		/// A back-out returns false with no alert. A non-success result skips the settings check
		/// and alerts only if its ResultReasons hold errors. A settings failure writes into
		/// pickerResult.ResultReasons, and the else-if branch then shows those reasons.
		/// </summary>
		private async Task<bool> ValidateFilePickResult (int userProfileConnectionId, IFilePickerResult pickerResult) {
			bool result = true;
			var notification = new Notification();
			if(!UserTappedBackWithoutSelectingFile(pickerResult)) {
				bool validated = pickerResult.TaskResult == DeviceTaskResult.Success;
				if(validated) {
					validated = await ValidateFileAttachmentAsync(userProfileConnectionId, pickerResult.Extension, pickerResult.MimeType, pickerResult.Size, pickerResult.ResultReasons);
				}
				result = validated;
				if(validated) {
					// Additionally, check that the file exists if the picker result says it does
					var stream = !await _fileRepository.ExistsAsync(pickerResult.Path);
					var streamEmpty = pickerResult.Size <= 0;
					if(stream && streamEmpty) {
						result = false;
						notification.Add(new NotificationItem(string.Format(AppResources.RequestedFileDoesNotExist, pickerResult.Path)));
						var alert = Alert.WithSeverity(notification.ToString(), AlertSeverity.Warning);
						await ShowAlertAsync(alert);
					}

				} else if(!pickerResult.ResultReasons.IsValid()) {
					result = false;
					var alert = Alert.WithSeverity(pickerResult.ResultReasons.ToStringWithLineFeeds(), AlertSeverity.Warning);
					await ShowAlertAsync(alert);
				}
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// If the name lacks the extension (compared case-insensitively), the lower-case extension
		/// is appended. Otherwise every all-lower and all-upper copy is removed before appending
		/// it. For example, "Report.PDF" with ".pdf" becomes "Report.pdf", while "Report.Pdf"
		/// becomes "Report.Pdf.pdf" because mixed case is not removed.
		/// </summary>
		public static string FileNameExtension (string filename, string extension) {
			Check.ArgumentNotNullOrEmptyString(filename);
			Check.ArgumentNotNullOrEmptyString(extension);
			if(!filename.ToLowerInvariant().Contains(extension.ToLowerInvariant())) {
				filename += extension.ToLowerInvariant();
			} else {
				filename = filename.Replace(extension.ToLowerInvariant(), string.Empty);
				filename = filename.Replace(extension.ToUpperInvariant(), string.Empty);
				filename += extension.ToLowerInvariant();
			}

			return filename;
		}

		public async Task AttachDocumentAsync (int userProfileConnectionId) {
			// The permission reasons go to a throwaway Notification, so a refusal just returns
			// silently.
			if(await AppPermissions.AllowUseStorageAsync(Notification.Success())) {
				IFilePickerResult pickerResult = await Mxp.Device.FilePicker().PickFileFromProviderAsync();
				if(await ValidateFilePickResult(userProfileConnectionId, pickerResult)) {
					Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));
					// The content stream stays open only while the document is created. The
					// progress-off event is published after it is disposed.
					await using(Stream content = pickerResult.GetFileContentStream()) {
						await CreateWorkOrderDocumentFromContent(content, pickerResult.DisplayName);
					}

					Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
				}
				// Tracked whenever storage is allowed, even after a cancel or a failed validation.
				// ".pdf" gives "FileAttachedPDF", and a null extension gives "FileAttached".
				await Mxp.Insights.Track("FileAttached" + pickerResult.Extension?.Trim('.').ToUpperInvariant());
			}
		}

		/// <summary>
		/// Same flow as AttachDocumentAsync, but it uses the photo picker.
		/// </summary>
		public async Task AttachPhotoAsync (int userProfileConnectionId) {
			if(await AppPermissions.AllowUseStorageAsync(Notification.Success())) {
				IFilePickerResult pickerResult = await Mxp.Device.PhotoPicker().PickPhotoAsync();
				if(await ValidateFilePickResult(userProfileConnectionId, pickerResult)) {
					Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));
					await using(Stream content = pickerResult.GetFileContentStream()) {
						await CreateWorkOrderDocumentFromContent(content, pickerResult.DisplayName);
					}

					Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
				}
				await Mxp.Insights.Track("FileAttached" + pickerResult.Extension?.Trim('.').ToUpperInvariant());
			}
		}

		/// <summary>
		/// Returns null if storage is refused, validation fails, or results is invalid after the
		/// save's messages are added. Messages already in results count too.
		/// </summary>
		public async Task<TemporaryFileInfo?> PickTemporaryPhotoAsync (int userProfileConnectionId, int tempFileId, Notification results) {

			TemporaryFileInfo? fileInfo = null;
			if(await AppPermissions.AllowUseStorageAsync(Notification.Success())) {
				IFilePickerResult pickerResult = await Mxp.Device.PhotoPicker().PickPhotoAsync();
				if(await ValidateFilePickResult(userProfileConnectionId, pickerResult)) {
					// Drops any directory part of the display name before saving into the temp
					// location.
					var filename = Path.GetFileName(pickerResult.DisplayName);
					Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));
					await using(Stream content = pickerResult.GetFileContentStream()) {
						SaveFileResult saveFileResult = await _fileRepository.SaveFileTempMediaAsync(userProfileConnectionId, FileLocation.Temp, filename, content);
						results.AddRange(saveFileResult.Notification);
						if(results.IsValid()) {
							fileInfo = new TemporaryFileInfo {
								TempFileId = tempFileId,
								FileNameAndExtension = Path.GetFileName(saveFileResult.FilePath),
								FilePath = saveFileResult.FilePath,
								Size = saveFileResult.ContentLength,
								UserProfileConnectionId = userProfileConnectionId
							};
						}
					}

					Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
				}
			}
			return fileInfo;
		}

		public async Task<MediaFile?> TakePhotoAsync (int userProfileConnectionId, Notification results, bool attachToWorkOrder = true) {
			MediaFile? mediaFile = null;

			IMedia media = Mxp.Device.Camera();
			// The camera permission is requested only if a camera exists and can take photos.
			// Storage permission is always requested, with its reasons added to results.
			bool cameraAllowed = media.IsCameraAvailable && media.IsTakePhotoSupported && await AppPermissions.AllowUseCameraAsync();
			bool storageAllowed = await AppPermissions.AllowUseStorageAsync(results);
			if(cameraAllowed && storageAllowed) {
				var storeCameraMediaOptions = new StoreCameraMediaOptions {
					Name = "temp.png"
				};

				IAppSettings? appSettings = Mxp.App.Settings.Cast<IAppSettings>();
				if(appSettings.ResizeImages) {
					storeCameraMediaOptions.PhotoSize = appSettings.ImageSize;
					// Resizing applies only when the app settings ask for it, with JPEG-style
					// quality 92 on the size taken from those settings.
					storeCameraMediaOptions.CompressionQuality = 92;
				}

				try {
					mediaFile = await media.TakePhotoAsync(storeCameraMediaOptions);
				} catch(System.InvalidOperationException ioe) {
					// The exception is only logged. mediaFile stays null, so nothing is attached,
					// but both progress events are still published.
					Mxp.Logger.Warn(ioe, $"The camera may already be in use, please see exception detail.");
				}

				Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));
				if(mediaFile != null) {
					var extension = string.IsNullOrEmpty(mediaFile.Path) ? string.Empty : Path.GetExtension(mediaFile.Path);
					// The length comes from the stream, and a null stream counts as 0, which the
					// back-out check then treats as no photo.
					var length = mediaFile.GetStream()?.Length ?? 0;
					bool backWithoutPhoto = UserTappedBackWithoutTakingPhoto(mediaFile, length, extension);
					if(!backWithoutPhoto) {
						// No MIME type is passed, so only the extension taken from the path can
						// satisfy the allowed file types.
						bool validated = await ValidateFileAttachmentAsync(userProfileConnectionId, extension, null, length, results);
						if(!validated) {
							var alert = Alert.WithSeverity(results.ToStringWithLineFeeds(), AlertSeverity.Warning);
							await ShowAlertAsync(alert);
						} else {
							// With attachToWorkOrder false, a validated photo is only returned and
							// is not stored anywhere.
							if(attachToWorkOrder) {
								await OnPictureSelected(mediaFile);
								await Mxp.Insights.Track("PhotoAttached");
							}
						}
					}
				}

				Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
			} else {
				// A camera problem takes precedence in the message; otherwise storage permission
				// was the reason.
				string message = !cameraAllowed ? AppResources.MessageNoCamera : AppResources.MessagePermissionStorage;
				string title = !cameraAllowed ? AppResources.MessageNoCameraTitle : AppResources.PermissionRequired;
				await ShowAlertAsync(new Alert(message, title));
			}

			// The media file is returned even when validation failed or the user backed out, as
			// long as the camera produced one.
			return mediaFile;
		}

		/// <summary>
		/// Does nothing and returns null when results is already invalid or photo is null. The
		/// stored file name comes from the path the repository returns, not from the filename
		/// argument.
		/// </summary>
		public async Task<TemporaryFileInfo?> SavePhotoAsync (int userProfileConnectionId, string filename, int tempFileId, MediaFile photo, Notification results) {

			TemporaryFileInfo? fileInfo = null;

			if(results.IsValid() && photo != null) {
				Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));
				await using(Stream content = photo.GetStream()) {
					SaveFileResult saveFileResult = await _fileRepository.SaveFileTempMediaAsync(userProfileConnectionId, FileLocation.Temp, filename, content);
					results.AddRange(saveFileResult.Notification);
					if(results.IsValid()) {
						fileInfo = new TemporaryFileInfo {
							TempFileId = tempFileId,
							FileNameAndExtension = Path.GetFileName(saveFileResult.FilePath),
							FilePath = saveFileResult.FilePath,
							Size = saveFileResult.ContentLength,
							UserProfileConnectionId = userProfileConnectionId
						};
					}
				}

				Mxp.Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
			}
			return fileInfo;
		}
	}
}
