/*
 * Mutable result of validation. It starts invalid, with a message asking for a key, and validators
 * set IsValid and replace Message.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class LicenseStatus
	{
		private bool m_valid;
	    private string m_message = "Please provide a valid license key.\n" +
	                         "Visit https://vendor.example/jpeg2000/ for more info.";

        public bool IsValid { get { return m_valid; } set { m_valid = value; } }

		public string Message { get { return m_message; } set { m_message = value; } }
	}
}
