/*
 * Holds license state in a singleton that is created on first use. SetLicenseKey requires an owner
 * and a well-formed key, stores both, recomputes the status and throws if the status is invalid.
 * Validate starts from an invalid LicenseStatus and lets each validator whose CanValidate accepts
 * the key fill it in, in array order. With no key, or a key the parser rejects, the default
 * invalid status and its message stand.
 */
using System;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class LicenseManager
	{
		private static readonly Lazy<LicenseManager> s_instance = new Lazy<LicenseManager>(() => new LicenseManager());
		private readonly LicenseValidator[] m_validators;
		private readonly ILicenseKeyParser m_keyParser = new LicenseKeyParser();

		private string m_licenseKey, m_owner;
		private LicenseStatus m_status;
		private DateTime m_statusTime;

		private LicenseManager()
		{
			m_validators = new LicenseValidator[2];
			m_validators[0] = new TemporaryLicenseValidator(m_keyParser);
			m_validators[1] = new PermanentLicenseValidator(m_keyParser);
		}

		public static LicenseManager Instance { get { return s_instance.Value; } }

		/// <summary>
		/// The status is recomputed when none exists yet or when the local date has changed, so a
		/// status computed before midnight is refreshed on the first read after it.
		/// </summary>
		public LicenseStatus Status { get { if (m_status == null || m_statusTime.Date != DateTime.Now.Date) UpdateStatus();
				return m_status; } }

		public void SetLicenseKey(string licenseKey, string owner)
		{
			if (string.IsNullOrEmpty(owner))
				throw new ArgumentNullException("owner");
			ApplyLicenseKey(licenseKey, owner);
		}

		internal LicenseStatus Validate(DateTime now)
		{
			LicenseStatus status = new LicenseStatus();
			if (m_licenseKey == null || !m_keyParser.IsValid(m_licenseKey))
				return status;
			foreach (LicenseValidator validator in m_validators)
			{
				if (validator.CanValidate(m_licenseKey))
				{
					validator.Validate(m_licenseKey, m_owner, status, now);
				}
			}

			return status;
		}

		private void ApplyLicenseKey(string licenseKey, string owner)
		{
			if (string.IsNullOrEmpty(licenseKey))
			{
				throw new ArgumentNullException("licenseKey");
			}

			if (!m_keyParser.IsWellFormed(licenseKey))
			{
				throw new ArgumentException("Please provide a valid license key.\nVisit https://vendor.example/jpeg2000/ for more info.");
			}

			m_licenseKey = licenseKey;
			m_owner = owner;
			UpdateStatus();
			if (!Status.IsValid)
				throw new ArgumentException(Status.Message);
		}

		private void UpdateStatus()
		{
			DateTime now = DateTime.Now;
			m_status = Validate(now);
			m_statusTime = now;
		}
	}
}
