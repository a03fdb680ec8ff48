using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.WorkManager.Plugins;

namespace VelnoVel.Mobile.WorkManager.Device
{
	/// <summary>
	/// Picks a photo from the device's pictures and gives it back as a picked file.
	/// </summary>
	public class PhotoPicker : PhotoPickerBase
	{
		/// <summary>
		/// A failed or cancelled pick keeps its reasons; a pick that returned no picture counts as cancelled, with no
		/// size and no MIME type.
		/// </summary>
		public override async Task<IFilePickerResult> PickPhotoAsync()
		{
			var photoResult = await PickPictureAsync();

			if (photoResult.TaskResult == DeviceTaskResult.Success && photoResult.Picture != null)
			{
				return await Android.Net.Uri.FromFile(new Java.IO.File(photoResult.Picture.Path)).ResolveFileUriMetadataAsync();
			}

			var taskResult = new FilePickerResult
			{
				TaskResult = photoResult.TaskResult,
				ResultReasons = photoResult.ResultReasons
			};

			if (photoResult.TaskResult == DeviceTaskResult.Success)
			{
				taskResult.CancelTask(CoreResources.DeviceTaskOperationCancelled);
			}

			return taskResult;
		}
	}
}
