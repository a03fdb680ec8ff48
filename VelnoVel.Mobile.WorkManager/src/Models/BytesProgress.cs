/*
 * Tracks bytes done against an optional total and reports a whole-number percentage and a text
 * summary.
 */
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class BytesProgress
	{
		public BytesProgress(long? totalBytes)
		{
			if (totalBytes.HasValue)
			{
				TotalBytes = totalBytes.Value;
			}

			IsIndeterminate = !totalBytes.HasValue;
		}

		public BytesProgress()
		{
		}

		public long CompletedBytes { get; set; }

		public bool IsIndeterminate { get; private set; }

		public int PercentageComplete
		{
			get
			{
				if (TotalBytes <= 0)
				{
					return 0;
				}

				// Multiplying before dividing keeps integer precision: 512 of 2048 bytes gives
				// 51200 / 2048 = 25. A zero total, as left by a null total or the parameterless
				// constructor, returns 0 instead of dividing.
				return (int)(CompletedBytes * 100 / TotalBytes);
			}
		}

		public long TotalBytes { get; private set; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:n2}/{1:n2}KB [{2}%]", CompletedBytes / 1024, TotalBytes / 1024, PercentageComplete);
		}
	}
}
