/*
 * Throws a J2kException carrying the status message whenever the shared LicenseManager reports an
 * invalid status.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal static class LicenseChecker
	{
		public static void Check()
		{
			LicenseStatus status = LicenseManager.Instance.Status;
			if (!status.IsValid)
				throw new J2kException(status.Message);
		}
	}
}
