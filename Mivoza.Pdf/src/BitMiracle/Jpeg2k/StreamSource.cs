/*
 * Adapts a Stream to IStreamSource for the ab built in OpenJpegCodecWrapper. Read reports end of
 * stream as uint.MaxValue instead of 0. Skip returns the requested offset, Seek returns true, and
 * CanSeek returns true. Close only drops the reference and leaves the stream open.
 */
using System.IO;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class StreamSource : IStreamSource
	{
		private Stream m_stream;

		public StreamSource(Stream stream)
		{
			m_stream = stream;
		}

		public uint Read(byte[] buffer, long offset, uint size)
		{
			uint read = (uint)m_stream.Read(buffer, (int)offset, (int)size);
			if (read == 0)
				return uint.MaxValue;
			return read;
		}

		public uint Write(byte[] buffer, long offset, uint size)
		{
			m_stream.Write(buffer, (int)offset, (int)size);
			return size;
		}

		public long Skip(long offset)
		{
			m_stream.Seek(offset, SeekOrigin.Current);
			return offset;
		}

		public bool Seek(long offset)
		{
			m_stream.Seek(offset, SeekOrigin.Begin);
			return true;
		}

		public void Close()
		{
			m_stream = null;
		}

		public ulong GetLength()
		{
			return (ulong)m_stream.Length;
		}

		public bool CanSeek()
		{
			return true;
		} 
	}
}
