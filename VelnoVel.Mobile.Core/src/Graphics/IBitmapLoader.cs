/*
 * Creates blank bitmaps of a given size, or loads them from a stream or file path with an optional
 * desired width and height.
 */
namespace VelnoVel.Mobile.Core.Graphics
{
	using System.IO;
	using System.Threading.Tasks;

	public interface IBitmapLoader
	{
	    IBitmap Create(int width, int height);

		Task<IBitmap> Load(Stream sourceStream, int? desiredWidth, int? desiredHeight);

        Task<IBitmap> Load(string filePath, int? desiredWidth, int? desiredHeight);
	}
}
