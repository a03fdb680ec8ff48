#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum J2kPrecisionMode
	{
		/// <summary>
		/// Clip component to given precision.
		/// </summary>
		Clip = 0,

		/// <summary>
		/// Scale component to given precision.
		/// </summary>
		Scale = 1
	}
}
