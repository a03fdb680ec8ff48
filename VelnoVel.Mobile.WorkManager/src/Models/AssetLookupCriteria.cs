namespace VelnoVel.Mobile.WorkManager.Models
{
	public class AssetLookupCriteria : LookupCriteria
	{
		public AssetLookupCriteria(string searchPhrase, bool matchBarcodeOnly = false) : base(searchPhrase)
		{
			MatchBarcodeOnly = matchBarcodeOnly;
		}

		/// <summary>
		/// Only get assets that match the barcode
		/// </summary>
		public bool MatchBarcodeOnly { get; set; }
	}
}
