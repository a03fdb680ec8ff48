/*
 * Base class for the validators LicenseManager runs. CanValidate reads the key's type and version
 * through the parser and defers to the subclass. Validate marks the shared status valid with an
 * empty message only when the owner check passes and the key is not expired. A failing step
 * returns early and never sets IsValid back to false; IsExpired writes its own message.
 */
using System;
using System.Globalization;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal abstract class LicenseValidator
	{
		private readonly ILicenseKeyParser m_parser;

		protected LicenseValidator(ILicenseKeyParser parser)
		{
			m_parser = parser;
		}

		protected abstract bool IsSupportedKeyType(byte keyType);

		protected abstract bool IsSupportedVersion(byte version);

		protected abstract bool CheckOwner(string licenseKey, string owner, LicenseStatus status);

		protected ILicenseKeyParser Parser { get { return m_parser; } }

		public bool CanValidate(string licenseKey)
		{
			byte keyType = Parser.GetKeyType(licenseKey);
			byte version = Parser.GetKeyVersion(licenseKey);
			return IsSupportedKeyType(keyType) && IsSupportedVersion(version);
		}

		public void Validate(string licenseKey, string owner, LicenseStatus status, DateTime now)
		{
			if (!CheckOwner(licenseKey, owner, status))
				return;
			if (IsExpired(licenseKey, status, now))
				return;
			status.IsValid = true;
			status.Message = string.Empty;
		}

		/// <summary>
		/// The default check compares the key's expiration date with the fixed date fx.beu, not
		/// with now. A key dated earlier gets a message naming both dates, formatted in en-US as
		/// day, full month name and year.
		/// </summary>
		protected virtual bool IsExpired(string licenseKey, LicenseStatus status, DateTime now)
		{
			DateTime keyDate = Parser.GetExpirationDate(licenseKey);
			DateTime buildDate = fx.beu;
			if (keyDate < buildDate)
			{
				CultureInfo culture = new CultureInfo("en-US");
                string buildDateText = buildDate.ToString("dd MMMM yyyy", culture);
				string keyDateText = keyDate.ToString("dd MMMM yyyy", culture);
				status.Message = string.Format(culture, "This build of Jpeg2000.Net library requires maintenance through {0}.\n" +
				                         "Your license includes maintenance through {1}.\n" +
				                         "Please update your license at https://vendor.example/jpeg2000/", buildDateText, keyDateText);
				return true;
			}

			return false;
		}
	}
}
