/// <summary>
/// Holds one component's position, size, scaling and reduce values, its sample array and flags.
/// CopyFrom assigns every field, but samples is copied as a reference, so both objects then share
/// one array.
/// </summary>
internal class ComponentData
{
	public uint X0;

	public uint Y0;

	public uint Width;

	public uint Height;

	public uint ImageX0;

	public uint ImageY0;

	public uint ImageX1;

	public uint ImageY1;

	public uint ScaledX;

	public uint ScaledY;

	public uint ReduceLevel;

	public int[] samples;

	public ushort flags;

	public void CopyFrom(ComponentData source)
	{
		X0 = source.X0;
		Y0 = source.Y0;
		Width = source.Width;
		Height = source.Height;
		ImageX0 = source.ImageX0;
		ImageY0 = source.ImageY0;
		ImageX1 = source.ImageX1;
		ImageY1 = source.ImageY1;
		ScaledX = source.ScaledX;
		ScaledY = source.ScaledY;
		ReduceLevel = source.ReduceLevel;
		samples = source.samples;
		flags = source.flags;
	}
}
