/*
 * Forwards every Stream member to the wrapped stream and rewinds it to position 0 when
 * constructed, which throws for a stream that cannot seek. Disposing the wrapper only drops the
 * reference, so when ImageDecoder disposes it as its own stream, the caller's stream stays open
 * for the caller to close.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class StreamWrapper : Stream
	{
		private Stream m_stream;

		public StreamWrapper(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			m_stream = stream;
			m_stream.Position = 0;
		}

		public override long Length { get { return m_stream.Length; } }

		public override long Position { get { return m_stream.Position; } set { m_stream.Position = value; } }

		public override bool CanRead { get { return m_stream.CanRead; } }

		public override bool CanSeek { get { return m_stream.CanSeek; } }

		public override bool CanWrite { get { return m_stream.CanWrite; } }

		public override void Flush()
		{
			m_stream.Flush();
		}

		public override void SetLength(long value)
		{
			m_stream.SetLength(value);
		}

		public override long Seek(long offset, SeekOrigin loc)
		{
			return m_stream.Seek(offset, loc);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return m_stream.Read(buffer, offset, count);
		}

		public override int ReadByte()
		{
			return m_stream.ReadByte();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			m_stream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value)
		{
			m_stream.WriteByte(value);
		}

		protected override void Dispose(bool disposing)
		{
			// After this, m_stream is null, so any later forwarded call throws
			// NullReferenceException.
			base.Dispose(disposing);
			m_stream = null;
		}
	}
}
