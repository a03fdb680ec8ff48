/*
 * Accepts a key only when its leading format byte is 1 or 2 and atp passes, and when two 8-bit
 * values, read after setting the reader position to 80 and to 104, each equal dq.asx of a 64-bit
 * payload under different constants.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class LicenseKeyParser : ds
	{
		public override bool IsValid(string licenseKey)
		{
			using (dv reader = atn(licenseKey))
			{
				byte format = ato(reader);
				if (format != 1 && format != 2)
					return false;
				if (!atp(reader))
					return false;
				long payload = reader.aus(2, 64).aub();
				reader.bju = 80L;
				byte firstChecksum = (byte)reader.auo(8);
				if (dq.asx(payload, 26, 189, 2) != firstChecksum)
					return false;
				reader.bju = 104L;
				byte secondChecksum = (byte)reader.auo(8);
				if (dq.asx(payload, 222, 111, 131) != secondChecksum)
					return false;
				return true;
			}
		}
	}
}
