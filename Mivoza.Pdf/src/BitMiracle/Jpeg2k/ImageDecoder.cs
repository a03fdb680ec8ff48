/*
 * Opens a JPEG 2000 stream once at construction, so that Width, Height and ComponentInfos come
 * from the header codec. Decode then opens a second codec over the same stream. The caller's
 * stream is wrapped in a StreamWrapper, which rewinds it, and that wrapper is disposed along with
 * the decoder. Decoded images pass through CreateImageData, which applies color-space fix-up,
 * optional precision, upsampling and RGB conversion in that order. Width, Height, ComponentInfos
 * and Decode throw ObjectDisposedException after Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class ImageDecoder : IDisposable
	{
		private bool m_disposed;
		private Stream m_stream;
		private J2kOpenOptions m_openOptions;
		private OpenJpegCodecWrapper m_codec;
		private ReadOnlyCollection<J2kImageComponentInfo> m_componentInfos;

		public ImageDecoder(Stream stream, J2kOpenOptions openOptions)
		{
			LicenseChecker.Check();
            StreamWrapper wrapper = new StreamWrapper(stream);
            Initialize(wrapper, openOptions);
		}

		/// <summary>
		/// The size is the image span kh - kf by ki - kg, taken from the header codec's image.
		/// </summary>
		public int Width { get { CheckNotDisposed(); return (int)(m_codec.Image.kh - m_codec.Image.kf); } }

		public int Height { get { CheckNotDisposed(); return (int)(m_codec.Image.ki - m_codec.Image.kg); } }

		public ReadOnlyCollection<J2kImageComponentInfo> ComponentInfos
		{
			get
			{
				CheckNotDisposed();
				if (m_componentInfos == null)
				{
					CreateComponentInfos();
				}

				return m_componentInfos;
			}
		}

		public void Dispose()
		{
			if (m_disposed)
				return;
			if (m_codec != null)
			{
				m_codec.Dispose();
				m_codec = null;
			}

			if (m_stream != null)
			{
				m_stream.Dispose();
				m_stream = null;
			}

			m_disposed = true;
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// A new codec is built with options.ThreadCount; m_codec, which was opened with one
        /// thread, is not reused. Opening the new codec seeks the stream back to 0, so Decode can
        /// be called again. The codec is disposed on return, after the result has been built.
        /// </summary>
        public J2kImageData Decode(J2kDecodingOptions options)
        {
            CheckNotDisposed();
            using (OpenJpegCodecWrapper codec = new OpenJpegCodecWrapper(m_stream, m_openOptions, options.ThreadCount))
            {
                bool decoded = codec.Decode();
                return CreateImageData(codec.Image, decoded, options);
            }
        }

		/// <summary>
		/// Throws if decoding failed. Precision is applied to the decoded components before
		/// upsampling copies them, and RGB conversion runs last, so ConvertGrayToRgb copies samples
		/// that are already upsampled.
		/// </summary>
		private static J2kImageData CreateImageData(q image, bool decoded, J2kDecodingOptions options)
		{
			if (!decoded)
				throw new J2kException("Failed to decode JPEG 2000 image.");
			ConvertColorSpace(image, options.ForceRgbColorSpace);
			if (options.ComponentPrecision != null)
				ApplyPrecision(image, options.ComponentPrecision);
			if (options.UpsampleComponents)
				image = ImageConverter.UpsampleComponents(image);
			if (options.ForceRgbColorSpace)
				image = ImageConverter.ConvertToRgb(image);

			return new J2kImageData(new DecodedImage(image));
		}

		/// <summary>
		/// A three-component image whose component 0 has equal jr and js, and whose component 1 has
		/// jr other than 1, is relabeled Sycc; otherwise an image with one or two components
		/// becomes Gray. Sycc, Cmyk (only when ForceRgbColorSpace is set) and Eycc images then go
		/// to fy.bfl, fy.bfm or fy.bfn, and km is cleared in every case.
		/// </summary>
		private static void ConvertColorSpace(q image, bool convertCmyk)
		{
			if (image.kk != ColorSpace.Sycc && image.kj == 3 && image.kl[0].jr == image.kl[0].js && image.kl[1].jr != 1)
			{
				image.kk = ColorSpace.Sycc;
			}
			else
			{
				if (image.kj <= 2)
				{
					image.kk = ColorSpace.Gray;
				}
			}

			if (image.kk == ColorSpace.Sycc)
			{
				fy.bfl(image);
			}
			else
			{
				if (image.kk == ColorSpace.Cmyk & convertCmyk)
				{
					fy.bfm(image);
				}
				else
				{
					if (image.kk == ColorSpace.Eycc)
					{
						fy.bfn(image);
					}
				}
			}

			if (image.km != null)
			{
				image.km = null;
				image.kn = 0;
			}
		}

		/// <summary>
		/// Components past the end of the array reuse its last entry; for example, two entries for
		/// four components apply entry 1 to components 1, 2 and 3. A Precision of 0 means the
		/// component's current jx, and a mode other than Clip or Scale leaves the component
		/// unchanged.
		/// </summary>
		private static void ApplyPrecision(q image, J2kImageComponentPrecision[] precisions)
		{
			for (int componentIndex = 0; componentIndex < image.kj; componentIndex++)
			{
				int precisionIndex = componentIndex;
				if (precisionIndex >= precisions.Length)
					precisionIndex = precisions.Length - 1;
				uint precision = (uint)precisions[precisionIndex].Precision;
				if (precision == 0)
					precision = image.kl[componentIndex].jx;
				switch (precisions[precisionIndex].Mode)
				{
					case J2kPrecisionMode.Clip:{
					    ImageConverter.ClipComponent(image.kl[componentIndex], precision);
									break;
						}
					case J2kPrecisionMode.Scale:{
						ImageConverter.ScaleComponent(image.kl[componentIndex], precision);
									break;
						}
				}
			}
		}

		private void CheckNotDisposed()
		{
			if (m_disposed)
				throw new ObjectDisposedException("J2kImage");
		}

		private void Initialize(Stream stream, J2kOpenOptions openOptions)
		{
			m_stream = stream;
			m_openOptions = openOptions;

            m_codec = new OpenJpegCodecWrapper(stream, openOptions, 1);
        }

		private void CreateComponentInfos()
		{
			J2kImageComponentInfo[] infos = new J2kImageComponentInfo[m_codec.Image.kl.Length];
			for (int i = 0; i < infos.Length; i++)
			{
				ComponentDescriptor descriptor = new ComponentDescriptor(m_codec.Image.kl[i]);
				infos[i] = new J2kImageComponentInfo(descriptor);
			}

			m_componentInfos = new ReadOnlyCollection<J2kImageComponentInfo>(infos);
		}
	}
}
