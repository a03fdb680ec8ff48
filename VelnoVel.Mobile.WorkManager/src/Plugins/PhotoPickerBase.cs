/*
 * Gives photo picker tasks a shared helper that picks one photo through the IMedia picture chooser
 * and wraps the outcome in a PickPhotoResult. Subclasses implement PickPhotoAsync.
 */
using System;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using Plugin.Media.Abstractions;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public abstract class PhotoPickerBase : IPhotoPickerTask
	{
		public abstract Task<IFilePickerResult> PickPhotoAsync();

		protected async Task<PickPhotoResult> PickPictureAsync()
		{
			var taskResult = new PickPhotoResult();

			var picker = Mxp.Device.PictureChooser();
			if (!picker.IsPickPhotoSupported)
			{
				taskResult.FailTask("This device does not have photo selection support");
			}
			else
			{
				try
				{
					var pickOptions = new PickMediaOptions();

					var settings = Mxp.App.Settings.Cast<IAppSettings>();
					// Photo size and a fixed compression quality of 92 are set only when the app
					// settings ask for resized images.
					if (settings.ResizeImages)
					{
						pickOptions.PhotoSize = settings.ImageSize;
						pickOptions.CompressionQuality = 92;
					}

					var mediaFile = await picker.PickPhotoAsync(pickOptions);

					taskResult.Picture = mediaFile;
				}
				catch (OperationCanceledException ex)
				{
					taskResult.CancelTask("Operation Cancelled: " + ex.Message);
				}
			}

			return taskResult;
		}

		public class PickPhotoResult : DeviceTaskExecutionResult
		{
			public MediaFile Picture { get; set; }
		}
	}
}
