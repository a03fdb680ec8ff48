namespace VelnoVel.Mobile.Core.Device
{
	using System.Threading.Tasks;

    /// <summary>
    /// Both methods hand back a result object carrying the outcome and file details.
    /// </summary>
    public interface IFilePickerTask
	{
		/// <summary>
		/// Pop up a system provider to pick a file.
		/// </summary>
		/// <param name="mimeType">Optional mime type filter to be used.</param>
		Task<IFilePickerResult> PickFileFromProviderAsync(string mimeType = null);

		/// <summary>
		/// Pick a file from the given path
		/// </summary>
		/// <param name="path">Device file path to try to pick</param>
		Task<IFilePickerResult> PickFileFromDeviceAsync(string path);
	}
}
