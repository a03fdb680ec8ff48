/*
 * Writes a device log capture to an IFile at a given path, and builds an email body, optionally
 * including an exception.
 */
namespace VelnoVel.Mobile.Core.Device
{
    using Exception = System.Exception;

    using System.Threading.Tasks;

    using VelnoVel.Mobile.Core.Platform;

    public interface IDeviceLog
	{
        Task<IFile> CaptureToFileAsync(string path);
        
        string BuildEmailLogBody(Exception ex = null);
	}
}
