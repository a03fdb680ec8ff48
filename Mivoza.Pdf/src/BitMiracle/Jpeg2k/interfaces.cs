/*
 * Internal contracts for the JPEG 2000 code: a releasable resource, a codec, a license key
 * inspector, and logging through a provider that hands out delegates. On ICodec, ReadHeader yields
 * the image through its out parameter, and Decode and SetDecodeArea take that same image type
 * back.
 */
using System;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal interface IReleasable
	{
		void Release();
	}

	internal interface ICodec
	{
		bool ReadHeader(ab stream, out q image, j manager);

		bool Decode(ab stream, q image, j manager);

		void Release();

		void SetupDecoder(i parameters);

		/// <summary>
		/// The area is given as start and end coordinates, not as a size.
		/// </summary>
		bool SetDecodeArea(q image, int startX, int startY, int endX, int endY, j manager);

		bool SetThreadCount(uint threadCount);
	}

	internal interface ILicenseKeyParser
	{
		bool IsValid(string licenseKey);

		bool IsWellFormed(string licenseKey);

		bool CheckOwner(string licenseKey, string owner);

		DateTime GetExpirationDate(string licenseKey);

		byte GetKeyType(string licenseKey);

		byte GetKeyVersion(string licenseKey);
	}

	internal interface ILog
	{
		/// <summary>
		/// The message comes as a delegate, so its text is only built if the logger invokes it.
		/// </summary>
		bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
	}

	internal interface ILogProvider
	{
		LogFunc GetLogger(string name);
	}

	/// <summary>
	/// Has the same signature as ILog.Log, so a provider can return a plain delegate instead of an
	/// ILog object.
	/// </summary>
	internal delegate bool LogFunc(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
}
