/*
 * Result of viewing a file, reporting whether it was modified and exposing its content.
 */
namespace VelnoVel.Mobile.Core.Device
{
	using System.IO;

	public interface IFileViewerResult : IDeviceTaskExecutionResult
	{
		bool Modified { get; }

		string Path { get; }

		Stream GetFileContentStream();
	}
}
