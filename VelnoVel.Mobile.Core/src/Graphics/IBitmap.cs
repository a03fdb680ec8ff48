/*
 * Disposable bitmap with float dimensions that encodes itself asynchronously into a target stream
 * at a chosen format and quality.
 */
namespace VelnoVel.Mobile.Core.Graphics
{
	using System;
	using System.IO;
	using System.Threading.Tasks;

	public interface IBitmap : IDisposable
	{
		float Height { get; }

		float Width { get; }

        Task Save(CompressedBitmapFormat format, ImageQuality quality, Stream target);
	}
}
