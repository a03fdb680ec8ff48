/*
 * Carries a flat set of coding settings as public fields, covering tile and image geometry, layer
 * and resolution counts, progression orders, code-block and precinct sizes, and allocation
 * options. Nothing here checks ranges or relations between fields. StartOrder and EndOrder start
 * as ProgressionOrder.Unknown, and every other field keeps its type default of zero or null until
 * it is set.
 */
using System;

internal class CodingOptions
{
	public uint TileWidth;

	public uint TileHeight;

	public uint TileOriginX;

	public uint TileOriginY;

	public uint ImageOriginX;

	public uint ImageOriginY;

	public uint ReduceFactor;

	public uint QualityLayers;

	public ProgressionOrder StartOrder = ProgressionOrder.Unknown;

	public ProgressionOrder EndOrder = ProgressionOrder.Unknown;

	public string Comment;

	public uint ProgressionMode;

	public int ResolutionCount;

	public int CodeBlockWidth;

	public int CodeBlockHeight;

	public int CodeBlockStyle;

	public uint PrecinctWidth;

	public uint PrecinctHeight;

	public uint RoiComponent;

	public uint RoiShift;

	public uint DistortionAllocation;

	public uint FixedAllocation;

	public uint FixedQuality;

	public uint Irreversible;

	public uint ComponentCountOption;

	public uint Threads;

	public uint MctMode;

	public uint Verbosity;

	public uint TileIndexX;

	public uint TileIndexY;

	public uint TileCount;

	public uint ImageWidth;

	public uint ImageHeight;

	public uint Flags;

	public uint SkipLayers;

	public uint MaxLayers;

	/// <summary>
	/// Makes this instance a field-for-field copy of source, which must not be null. All 36 fields
	/// are assigned, so a field added to the class needs a line here, or copies keep this
	/// instance's old value for it. Comment is a string reference, so both objects share the same
	/// immutable text.
	/// </summary>
	public void CopyFrom(CodingOptions source)
	{
		TileWidth = source.TileWidth;
		TileHeight = source.TileHeight;
		TileOriginX = source.TileOriginX;
		TileOriginY = source.TileOriginY;
		ImageOriginX = source.ImageOriginX;
		ImageOriginY = source.ImageOriginY;
		ReduceFactor = source.ReduceFactor;
		QualityLayers = source.QualityLayers;
		StartOrder = source.StartOrder;
		EndOrder = source.EndOrder;
		Comment = source.Comment;
		ProgressionMode = source.ProgressionMode;
		ResolutionCount = source.ResolutionCount;
		CodeBlockWidth = source.CodeBlockWidth;
		CodeBlockHeight = source.CodeBlockHeight;
		CodeBlockStyle = source.CodeBlockStyle;
		PrecinctWidth = source.PrecinctWidth;
		PrecinctHeight = source.PrecinctHeight;
		RoiComponent = source.RoiComponent;
		RoiShift = source.RoiShift;
		DistortionAllocation = source.DistortionAllocation;
		FixedAllocation = source.FixedAllocation;
		FixedQuality = source.FixedQuality;
		Irreversible = source.Irreversible;
		ComponentCountOption = source.ComponentCountOption;
		Threads = source.Threads;
		MctMode = source.MctMode;
		Verbosity = source.Verbosity;
		TileIndexX = source.TileIndexX;
		TileIndexY = source.TileIndexY;
		TileCount = source.TileCount;
		ImageWidth = source.ImageWidth;
		ImageHeight = source.ImageHeight;
		Flags = source.Flags;
		SkipLayers = source.SkipLayers;
		MaxLayers = source.MaxLayers;
	}
}
