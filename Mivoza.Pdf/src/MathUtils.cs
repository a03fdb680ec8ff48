/// <summary>
/// Integer helpers for image bounds. The Min and Max variants return the second argument on ties.
/// SaturatingAdd adds in 64 bits and ORs in all ones when bit 32 is set, so 4294967295 + 1 gives
/// 4294967295, not 0; SubtractClamped stops at 0. The CeilDiv and CeilShift forms widen to 64 bits
/// before adding divisor − 1 or 2^shift − 1, so CeilDiv(7, 2) = 4 and CeilShift(5, 1) = 3; CeilDiv
/// needs a non-zero divisor. Log2 returns the floor, giving 0 for both 0 and 1.
/// </summary>
internal static class MathUtils
{
	public static int Min(int first, int second)
	{
		if (first >= second)
		{
			return second;
		}
		return first;
	}

	public static uint MinUInt(uint first, uint second)
	{
		if (first >= second)
		{
			return second;
		}
		return first;
	}

	public static int Max(int first, int second)
	{
		if (first <= second)
		{
			return second;
		}
		return first;
	}

	public static uint MaxUInt(uint first, uint second)
	{
		if (first <= second)
		{
			return second;
		}
		return first;
	}

	public static uint SaturatingAdd(uint first, uint second)
	{
		ulong sum = (ulong)first + (ulong)second;
		return (uint)(-(int)(sum >> 32)) | (uint)sum;
	}

	public static uint SubtractClamped(uint first, uint second)
	{
		if (first < second)
		{
			return 0u;
		}
		return first - second;
	}

	public static int ClampInt(int value, int min, int max)
	{
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}

	public static long ClampLong(long value, long min, long max)
	{
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}

	public static int CeilDiv(int dividend, int divisor)
	{
		return (int)(((long)dividend + (long)divisor - 1L) / divisor);
	}

	public static uint CeilDivUInt(uint dividend, uint divisor)
	{
		return (uint)(((ulong)dividend + (ulong)divisor - 1L) / divisor);
	}

	public static int CeilShift(int value, int shift)
	{
		return (int)((long)value + (1L << shift) - 1L >> shift);
	}

	public static int CeilShiftLong(long value, int shift)
	{
		return (int)((long)value + (1L << shift) - 1L >> shift);
	}

	public static uint CeilShiftUInt(uint value, uint shift)
	{
		return (uint)((ulong)((long)value + (1L << (int)shift) - 1L) >> (int)shift);
	}

	public static int ShiftRight(int value, int shift)
	{
		return value >> shift;
	}

	public static uint Log2(uint value)
	{
		uint result = 0u;
		while (value > 1)
		{
			value >>= 1;
			result++;
		}
		return result;
	}
}
