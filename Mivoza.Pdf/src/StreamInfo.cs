/// <summary>
/// Decoder settings in which tileIndex and resolutionIndex default to -1, not 0.
/// </summary>
internal class StreamInfo
{
	public uint tileWidth;

	public uint tileHeight;

	public uint numLayers;

	public int tileIndex = -1;

	public int resolutionIndex = -1;
}
