/*
 * A mutable value pair holding two public int fields.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal struct IntPair
	{
		public int First;
		public int Second;
	}
}
