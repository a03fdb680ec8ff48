/// <summary>
/// Per-component input values that TileInfo's constructor copies into new ComponentData objects.
/// </summary>
internal class ComponentParameters
{
	public uint SubsamplingX;

	public uint SubsamplingY;

	public uint Width;

	public uint Height;

	public uint OffsetX;

	public uint OffsetY;

	public uint ScaleX;

	public uint ScaleY;

	public uint Precision;
}
