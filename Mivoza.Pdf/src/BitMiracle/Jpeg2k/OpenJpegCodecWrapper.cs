/*
 * Tries to read the stream's header as J2k and, if that fails, as Jp2, and throws when neither
 * works. The image read from the header is available through Image as soon as construction ends.
 * Every codec reports its info, warning and error messages through one shared logger.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class OpenJpegCodecWrapper : IDisposable
	{
		private bool m_disposed;
		private ab m_stream;
		private q m_image;
		private readonly CodecFormat m_format;
		private e m_codec;

		public OpenJpegCodecWrapper(Stream stream, J2kOpenOptions options, int threadCount)
		{
			if (TryOpen(stream, CodecFormat.J2k, options, threadCount))
			{
				m_format = CodecFormat.J2k;
			}
			else
			{
				if (TryOpen(stream, CodecFormat.Jp2, options, threadCount))
				{
					m_format = CodecFormat.Jp2;
				}
				else
				{
					throw new J2kException("Unsupported JPEG 2000 codec.");
				}
			}
		}
		
		public q Image { get { return m_image; } }

		public e Codec { get { return m_codec; } private set { m_codec = value; } }

		public void Dispose()
		{
			if (m_disposed)
				return;
			if (m_stream != null)
			{
				m_stream.Dispose();
				m_stream = null;
			}

			if (Codec != null)
			{
				Codec.Dispose();
				Codec = null;
			}

			m_disposed = true;
			GC.SuppressFinalize(this);
		}

		public bool Decode()
		{
			return DecodeArea(0, 0, 0, 0);
		}

		/// <summary>
		/// Passes the rectangle's corners (x, y, x + width, y + height) to Codec.hu and, only if
		/// that succeeds, returns the result of Codec.hv on the stream and image; Decode passes all
		/// zeros.
		/// </summary>
		public bool DecodeArea(int x, int y, int width, int height)
		{
			if (!Codec.hu(m_image, x, y, x + width, y + height))
				return false;
			return Codec.hv(m_stream, m_image);
		}

		/// <summary>
		/// Each attempt disposes the previous attempt's ab, seeks the source back to 0 and builds a
		/// fresh ab, so the Jp2 retry reads from the start again.
		/// </summary>
		private bool TryOpen(Stream stream, CodecFormat format, J2kOpenOptions options, int threadCount)
		{
			if (m_stream != null)
				m_stream.Dispose();
			StreamSource source = new StreamSource(stream);
			source.Seek(0);
			m_stream = new ab(source, (uint)1048576, true);
			return ReadHeader(format, options, threadCount);
		}

		private bool ReadHeader(CodecFormat format, J2kOpenOptions options, int threadCount)
		{
			Codec = e.hq(format);
			Codec.hn(OnInfo, null);
            Codec.ho(OnWarning, null);
			Codec.hp(OnError, null);
			
			// A thread count of 1 or less leaves the codec's own setting untouched.
			if (threadCount > 1)
			{
				Codec.hs(threadCount);
			}

			// The open options are copied into the parameters: resolution levels to discard,
			// quality layers to keep, and IgnoreColorInformation as 1 or 0.
			i parameters = new i();
			parameters.iq = (uint)options.ResolutionLevelsToDiscard;
			parameters.ir = (uint)options.QualityLayersToKeep;
			parameters.iv = (uint)(options.IgnoreColorInformation ? 1 : 0);

			Codec.hr(parameters);

            return Codec.ht(m_stream, out m_image);
		}

		private void OnError(string message, object clientData)
		{
			s_logger.Error(message);
		}

		private void OnWarning(string message, object clientData)
		{
			s_logger.Warn(message);
		}

		private void OnInfo(string message, object clientData)
		{
			s_logger.Info(message);
		}

		/// <summary>
		/// One static logger is shared by all instances.
		/// </summary>
		private static readonly LibraryLogger s_logger = new LibraryLogger("OpenJpegCodecWrapper");
	}
}
