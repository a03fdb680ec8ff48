/*
 * Describes a picked file's name, extension, MIME type, path and size, and opens its content as a
 * Stream.
 */
namespace VelnoVel.Mobile.Core.Device
{
	using System.IO;

	public interface IFilePickerResult : IDeviceTaskExecutionResult
	{
		string DisplayName { get; }
		string Extension { get; }
		string MimeType { get; }
		string Path { get; }
		long Size { get; }

		Stream GetFileContentStream();
	}
}
