/*
 * Reports memory figures each time they are read: the managed heap size from the garbage
 * collector, and the device's available and total memory from a fresh ActivityManager query.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;

namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    /// Memory figures read live: the app's managed heap, and the device's available and total memory.
    /// </summary>
    public sealed class MemoryInfo : IMemoryInfo
    {
        /// <summary>
        /// false means no collection is forced first, so the figure can include garbage not yet
        /// collected.
        /// </summary>
        public long CurrentMemory => GC.GetTotalMemory(false);

        public long AvailableMemory => Read().AvailMem;

        public long TotalMemory => Read().TotalMem;

        public override string ToString()
        {
            var info = Read();
            // Byte counts are divided by 1024 with integer division, e.g. 1,536,000 bytes becomes
            // 1500K.
            return string.Format(CultureInfo.InvariantCulture, "Current={0}K; Available={1}K; Total={2}K",
                CurrentMemory / 1024, info.AvailMem / 1024, info.TotalMem / 1024);
        }

        private static ActivityManager.MemoryInfo Read()
        {
            var info = new ActivityManager.MemoryInfo();
            ((ActivityManager)Application.Context.GetSystemService(Context.ActivityService)).GetMemoryInfo(info);
            return info;
        }
    }
}
