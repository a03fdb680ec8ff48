/*
 * Opens a picked file for viewing; viewOnly defaults to true, so editing must be asked for
 * explicitly.
 */
namespace VelnoVel.Mobile.Core.Device
{
    using System.Threading.Tasks;

    public interface IFileViewerTask
	{
		Task<IFileViewerResult> OpenFileAsync(IFilePickerResult file, bool viewOnly = true);
	}
}
