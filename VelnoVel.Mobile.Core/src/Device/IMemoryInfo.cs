/*
 * Memory figures held as long values: current, available and total.
 */
namespace VelnoVel.Mobile.Core.Device
{
    public interface IMemoryInfo
	{
		long CurrentMemory { get; }
		long AvailableMemory { get; }
		long TotalMemory { get; }
	}
}
