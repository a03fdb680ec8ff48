/*
 * Picks a photo asynchronously, returning the same IFilePickerResult shape used for picked files.
 */
namespace VelnoVel.Mobile.Core.Device
{
    using System.Threading.Tasks;

    public interface IPhotoPickerTask
	{
		Task<IFilePickerResult> PickPhotoAsync();
	}
}
