/*
 * Collects marker records, each holding a marker type, a stream position and a length. Records go
 * into a top-level array and into per-component buffers, and each array grows by 100 slots with
 * the old entries copied when it is full. Create sizes the top-level array at 100; components must
 * be set before AddComponentRecord.
 */
using System;

internal class RecordBuffer
{
	public long StreamPosition;
	public long StreamLength;
	public uint recordCount;
	public PacketRecord[] records;
	public uint recordCapacity;
	public uint blockCount;
	public ComponentBuffer[] components;

	public static RecordBuffer Create()
	{
		return new RecordBuffer
		{
			recordCapacity = 100u,
			records = new PacketRecord[100]
		};
	}

	public void AddComponentRecord(uint componentIndex, uint markerType, long position, uint length)
	{
		ComponentBuffer component = components[componentIndex];
		if (component.ra + 1 > component.rc)
		{
			uint oldCapacity = component.rc;
			component.rc = (uint)((float)100 + (float)component.rc);
			PacketRecord[] newRecords = new PacketRecord[component.rc];
			Array.Copy(component.rb, newRecords, oldCapacity);
			component.rb = newRecords;
		}
		component.rb[component.ra].lg = (ushort)markerType;
		component.rb[component.ra].lh = (int)position;
		component.rb[component.ra].li = (int)length;
		component.ra++;
		// Only for marker value 65424 is the position also written to qz[qy].rd, and only when qz
		// is not null.
		if (markerType == 65424u)
		{
			uint index = component.qy;
			if (component.qz != null)
			{
				component.qz[index].rd = position;
			}
		}
	}

	public void AddRecord(uint markerType, long position, uint length)
	{
		// Example: the 101st record sees recordCount + 1 = 101 above capacity 100, so capacity
		// becomes 200 and records 0 to 99 are copied.
		if (recordCount + 1 > recordCapacity)
		{
			uint oldCapacity = recordCapacity;
			recordCapacity = (uint)((float)100 + (float)recordCapacity);
			PacketRecord[] newRecords = new PacketRecord[recordCapacity];
			for (uint index = 0u; index < oldCapacity; index++)
			{
				newRecords[index] = records[index];
			}
			records = newRecords;
		}
		records[recordCount].lg = (ushort)markerType;
		records[recordCount].lh = (int)position;
		records[recordCount].li = (int)length;
		recordCount++;
	}
}
