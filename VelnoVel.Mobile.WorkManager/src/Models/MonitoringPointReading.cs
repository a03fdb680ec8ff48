/*
 * Plain holder for one monitoring point reading and its optional lower and upper warning and
 * critical bounds, with no logic beyond storing them.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
	public class MonitoringPointReading
	{
		/// <summary>
		/// Copies all nine arguments straight into the matching properties without checks, so
		/// nulls, or a lower bound above an upper one, are kept as given.
		/// </summary>
		public MonitoringPointReading(double? reading, bool? hasLowerCriticalBound, bool? hasLowerWarningBound, bool? hasUpperCriticalBound, bool? hasUpperWarningBound, double? lowerCriticalBound,
			double? lowerWarningBound, double? upperCriticalBound, double? upperWarningBound)
		{
			Reading = reading;
			HasLowerCriticalBound = hasLowerCriticalBound;
			HasLowerWarningBound = hasLowerWarningBound;
			HasUpperCriticalBound = hasUpperCriticalBound;
			HasUpperWarningBound = hasUpperWarningBound;
			LowerCriticalBound = lowerCriticalBound;
			LowerWarningBound = lowerWarningBound;
			UpperCriticalBound = upperCriticalBound;
			UpperWarningBound = upperWarningBound;
		}

		/// <summary>
		/// Each Has flag is separate from its bound value and nothing links them, so a bound may be
		/// set while its flag is false or null.
		/// </summary>
		public bool? HasLowerCriticalBound { get; set; }

		public bool? HasLowerWarningBound { get; set; }

		public bool? HasUpperCriticalBound { get; set; }

		public bool? HasUpperWarningBound { get; set; }

		public double? LowerCriticalBound { get; set; }

		public double? LowerWarningBound { get; set; }

		public double? Reading { get; set; }

		public double? UpperCriticalBound { get; set; }

		public double? UpperWarningBound { get; set; }
	}
}
