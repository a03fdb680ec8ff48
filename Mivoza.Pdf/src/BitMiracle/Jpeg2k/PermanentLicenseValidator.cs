/*
 * Accepts keys of type 2 and version 1, and passes the caller's owner to the parser's owner check;
 * expiry uses the base comparison with the fixed date.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class PermanentLicenseValidator : LicenseValidator
	{
		public PermanentLicenseValidator(ILicenseKeyParser parser) : base(parser)
		{
		}

		protected override bool IsSupportedKeyType(byte keyType)
		{
			return (keyType == 2);
		}

		protected override bool IsSupportedVersion(byte version)
		{
			return (version == 1);
		}

		protected override bool CheckOwner(string licenseKey, string owner, LicenseStatus status)
		{
			return Parser.CheckOwner(licenseKey, owner);
		}
	}
}
