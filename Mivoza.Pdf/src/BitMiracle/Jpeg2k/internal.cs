/*
 * Internal stream, record and enum types for the JPEG 2000 codec: a byte source, marker records,
 * and enums for progression order, transform arrays, parser state, format and color space.
 */
using System;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	#region interfaces

	internal interface IStreamSource
	{
		uint Read(byte[] buf, long offset, uint size);

		uint Write(byte[] buf, long offset, uint size);

		long Skip(long offset);

		bool Seek(long offset);

		void Close();

		ulong GetLength();

		bool CanSeek();
	}

	#endregion interfaces

	#region structs

	/// <summary>
	/// Holds a marker's type code, where it was found and its length.
	/// </summary>
	internal struct MarkerInfo
	{
		public ushort Type;

		public long Position;

		public int Length;
	}

	#endregion structs

	#region types

	/// <summary>
	/// As a class, unlike MarkerInfo, one position can be shared and updated by reference.
	/// </summary>
	internal class PositionHolder
	{
		public long Position;
	}

	#endregion types

	#region enums

	/// <summary>
	/// Unknown is -1, so Lrcp through Cprl take the values 0 to 4.
	/// </summary>
	internal enum ProgressionOrder
	{
		Unknown = -1,
		Lrcp,
		Rlcp,
		Rpcl,
		Pcrl,
		Cprl
	}

	internal enum MctArrayType
	{
		Decorrelation = 0, Dependency = 1, Offset = 2
	}

	internal enum MctElementType
	{
		Int16 = 0, Int32 = 1, Float = 2, Double = 3
	}

	/// <summary>
	/// Each state has its own bit so states can be combined, and Error sits apart at 0x8000.
	/// </summary>
	[Flags]
	internal enum J2kState
	{
		None = 0x00,
		MainHeaderSoc = 0x01,
		MainHeaderSiz = 0x02,
		MainHeader = 0x04,
		TilePartHeaderSot = 0x08,
		TilePartHeader = 0x10,
		MainTile = 0x20,
		NoEoc = 0x40,
		Data = 0x80,
		Eoc = 0x100,
		Error = 0x8000
	}

	internal enum CodecFormat
	{
		Unknown = -1,
		J2k,
		Jpt,
		Jp2,
		Jpp,
		Jpx
	}

	internal enum ColorSpace
	{
		/// <summary>
		/// Srgb follows Unspecified at 0, so the values run from Srgb at 1 to Cmyk at 5.
		/// </summary>
		Unknown = -1, Unspecified = 0, Srgb, Gray, Sycc, Eycc, Cmyk
	}

	#endregion enums
}
