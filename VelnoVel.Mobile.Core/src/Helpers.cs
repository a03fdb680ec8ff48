/*
 * Exposes the invariant culture through a short static field.
 */
using System.Globalization;

namespace VelnoVel.Mobile.Core {
	class CultureHelpers {
		public static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
	}
}
