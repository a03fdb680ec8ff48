/*
 * Handles keys of type 3 and version 1. The owner check always runs against an empty owner,
 * whatever owner was supplied. A key whose expiration date is before the current time is reported
 * as an expired temporary key; otherwise the base check against the fixed date still applies.
 */
using System;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class TemporaryLicenseValidator : LicenseValidator
	{
		public TemporaryLicenseValidator(ILicenseKeyParser parser) : base(parser)
		{
		}

		protected override bool IsSupportedKeyType(byte keyType)
		{
			return (keyType == 3);
		}

		protected override bool IsSupportedVersion(byte version)
		{
			return (version == 1);
		}

		protected override bool CheckOwner(string licenseKey, string owner, LicenseStatus status)
		{
			return Parser.CheckOwner(licenseKey, string.Empty);
		}

		protected override bool IsExpired(string licenseKey, LicenseStatus status, DateTime now)
		{
			DateTime expirationDate = Parser.GetExpirationDate(licenseKey);
			byte keyType = Parser.GetKeyType(licenseKey);
			// When called through Validate after CanValidate, the key type is already 3, so the
			// outcome depends only on the date.
			if (IsSupportedKeyType(keyType) && expirationDate < now)
			{
				status.Message = "Your temporary license key is expired.\n" +
				        "Please replace it with permanent license key.\n" +
				        "Сontact support@vendor.example if you have any questions.";
				return true;
			}

			return base.IsExpired(licenseKey, status, now);
		}
	}
}
