/*
 * Describes an image area and its components, with optional raw data bytes. The main constructor
 * copies each ComponentParameters into a new ComponentData and, by default, allocates Width ×
 * Height samples for it. ApplyDecodeWindow and ValidateComponentSizes both recompute every
 * component's origin and size. They use Tx0/Ty0 as the lower corner, ImageOffsetX/ImageOffsetY as
 * the upper corner, component X0/Y0 as divisors and ReduceLevel as a power-of-two reduction.
 * CopyTo makes a target match this header without sharing sample arrays.
 */
using System;

internal class TileInfo
{
	public uint Tx0;

	public uint Ty0;

	public uint ImageOffsetX;

	public uint ImageOffsetY;

	public uint ComponentCount;

	public ImageLayout Layout;

	public ComponentData[] Components;

	public byte[] Data;

	public uint DataLength;

	public TileInfo()
	{
	}

	public TileInfo(uint componentCount, ComponentParameters[] parameters, ImageLayout layout)
		: this(componentCount, parameters, layout, true)
	{
	}

	public TileInfo(uint componentCount, ComponentParameters[] parameters, ImageLayout layout, bool allocateSamples)
	{
		Tx0 = 0u;
		Ty0 = 0u;
		ImageOffsetX = 0u;
		ImageOffsetY = 0u;
		Data = null;
		DataLength = 0u;
		Layout = layout;
		ComponentCount = componentCount;
		Components = new ComponentData[ComponentCount];
		for (uint index = 0u; index < componentCount; index++)
		{
			Components[index] = new ComponentData();
			ComponentData component = Components[index];
			// Fields map by position, not by name: SubsamplingX/Y go to X0/Y0, OffsetX/Y to
			// ImageX0/Y0, ScaleX/Y to ImageX1/Y1 and Precision to ScaledX. parameters needs at
			// least componentCount entries.
			component.X0 = parameters[index].SubsamplingX;
			component.Y0 = parameters[index].SubsamplingY;
			component.Width = parameters[index].Width;
			component.Height = parameters[index].Height;
			component.ImageX0 = parameters[index].OffsetX;
			component.ImageY0 = parameters[index].OffsetY;
			component.ImageX1 = parameters[index].ScaleX;
			component.ImageY1 = parameters[index].ScaleY;
			component.ScaledX = parameters[index].Precision;
			if (allocateSamples)
			{
				component.samples = new int[component.Width * component.Height];
			}
		}
	}

	internal void ApplyDecodeWindow(DecodeWindow window)
	{
		uint x0 = MathUtils.MaxUInt(window.sv, Tx0);
		uint y0 = MathUtils.MaxUInt(window.sw, Ty0);
		// The end is sv + (tb − 1)·sz, plus one more sz with saturation, capped at ImageOffsetX.
		// Example: sv 10, tb 4 and sz 2 give 16, then 18, which an ImageOffsetX of 17 caps to 17.
		uint x1 = window.sv + (window.tb - 1) * window.sz;
		uint y1 = window.sw + (window.tc - 1) * window.ta;
		x1 = MathUtils.MinUInt(MathUtils.SaturatingAdd(x1, window.sz), ImageOffsetX);
		y1 = MathUtils.MinUInt(MathUtils.SaturatingAdd(y1, window.ta), ImageOffsetY);
		for (uint componentIndex = 0u; componentIndex < ComponentCount; componentIndex++)
		{
			ComponentData component = Components[componentIndex];
			// Ceiling division maps bounds to component space, so X0 and Y0 must be non-zero.
			// Example: x0 5 and x1 17 with X0 2 give 3 and 9; at ReduceLevel 1 the width is
			// CeilShift(6, 1) = 3, while ImageX0 keeps the unreduced 3.
			uint componentX0 = MathUtils.CeilDivUInt(x0, component.X0);
			uint componentY0 = MathUtils.CeilDivUInt(y0, component.Y0);
			uint componentX1 = MathUtils.CeilDivUInt(x1, component.X0);
			uint componentY1 = MathUtils.CeilDivUInt(y1, component.Y0);
			// This shifts the span, whereas ValidateComponentSizes shifts each end before
			// subtracting. For 3 to 8 at level 1, this gives 3 and that gives 2.
			uint width = MathUtils.CeilShiftUInt(componentX1 - componentX0, component.ReduceLevel);
			uint height = MathUtils.CeilShiftUInt(componentY1 - componentY0, component.ReduceLevel);
			component.Width = width;
			component.Height = height;
			component.ImageX0 = componentX0;
			component.ImageY0 = componentY0;
		}
	}

	internal void CopyTo(TileInfo target)
	{
		target.Tx0 = Tx0;
		target.Ty0 = Ty0;
		target.ImageOffsetX = ImageOffsetX;
		target.ImageOffsetY = ImageOffsetY;
		if (target.Components != null)
		{
			for (uint index = 0u; index < target.ComponentCount; index++)
			{
				target.Components[index].samples = null;
			}
			target.Components = null;
		}
		target.ComponentCount = ComponentCount;
		target.Components = new ComponentData[target.ComponentCount];
		for (uint index = 0u; index < target.ComponentCount; index++)
		{
			target.Components[index] = new ComponentData();
			target.Components[index].CopyFrom(Components[index]);
			// CopyFrom shares samples by reference, so it is cleared here and the target gets
			// geometry only.
			target.Components[index].samples = null;
		}
		target.Layout = Layout;
		target.DataLength = DataLength;
		// A zero DataLength leaves target.Data null; otherwise Data must hold at least DataLength
		// bytes.
		if (target.DataLength == 0)
		{
			target.Data = null;
		}
		else
		{
			target.Data = new byte[target.DataLength];
			Buffer.BlockCopy(Data, 0, target.Data, 0, (int)DataLength);
		}
	}

	/// <summary>
	/// Returns false with an error at the first component whose width or height comes out negative.
	/// Components already processed keep their new values.
	/// </summary>
	internal bool ValidateComponentSizes(MessageHandler handler)
	{
		int index = 0;
		for (uint componentIndex = 0u; componentIndex < ComponentCount; componentIndex++)
		{
			ComponentData component = Components[index];
			component.ImageX0 = (uint)MathUtils.CeilDiv((int)Tx0, (int)component.X0);
			component.ImageY0 = (uint)MathUtils.CeilDiv((int)Ty0, (int)component.Y0);
			int x1 = MathUtils.CeilDiv((int)ImageOffsetX, (int)component.X0);
			int y1 = MathUtils.CeilDiv((int)ImageOffsetY, (int)component.Y0);
			// Signed arithmetic lets an upper bound below the origin show up as a negative size.
			// Example: Tx0 0, ImageOffsetX 17, X0 2 and ReduceLevel 1 give ImageX0 0, x1 9 and
			// width 5 − 0 = 5.
			int width = MathUtils.CeilShift(x1, (int)component.ReduceLevel) - MathUtils.CeilShift((int)component.ImageX0, (int)component.ReduceLevel);
			if (width < 0)
			{
				handler.Error("Size x of the decoded component image is incorrect (comp[{0}].w={1}).\n", componentIndex, width);
				return false;
			}
			component.Width = (uint)width;
			int height = MathUtils.CeilShift(y1, (int)component.ReduceLevel) - MathUtils.CeilShift((int)component.ImageY0, (int)component.ReduceLevel);
			if (height < 0)
			{
				handler.Error("Size y of the decoded component image is incorrect (comp[{0}].h={1}).\n", componentIndex, height);
				return false;
			}
			component.Height = (uint)height;
			index++;
		}
		return true;
	}
}
