/*
 * Resolves media services from Mxp.IoC as IDevice extensions. Camera and PictureChooser both
 * resolve the same IMedia registration, while PhotoPicker resolves IPhotoPickerTask.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using Plugin.Media.Abstractions;

namespace VelnoVel.Mobile.WorkManager.Plugins
{
	public static class MediaPluginExtensions
	{
		public static IPhotoPickerTask PhotoPicker(this IDevice device)
		{
			return Mxp.IoC.Resolve<IPhotoPickerTask>();
		}

		internal static IMedia Camera(this IDevice device)
		{
			return Mxp.IoC.Resolve<IMedia>();
		}

		internal static IMedia PictureChooser(this IDevice device)
		{
			return Mxp.IoC.Resolve<IMedia>();
		}
	}
}
