/*
 * Holds an asset record whose setters all go through the base Entity's SetProperty. Display-only
 * members are marked [Ignore] so the SQLite mapping skips them. ToAssetLookupResult turns the
 * record into a lookup outcome by checking, in turn, the work order creation flag, the server id,
 * the barcode and the free text.
 */
using SQLite;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class Asset : Entity
	{
		private string _barcode;
		private string _code;
		private string _description;
		private bool _fetchedOnline;
		private string _freeText;
		private string _serialNumber;
		private long? _serverId;

		public string Barcode
		{
			get { return _barcode; }
			set { SetProperty(ref _barcode, value); }
		}

		public string Code
		{
			get { return _code; }
			set { SetProperty(ref _code, value); }
		}

		[Ignore]
		public string CodeWithSquareBrackets
		{
			// A null Code still gives "[]", because string concatenation treats null as empty.
			get { return "[" + Code + "]"; }
		}

		public string Description
		{
			get { return _description; }
			set { SetProperty(ref _description, value); }
		}

		[Ignore]
		public bool FetchedOnline
		{
			get { return _fetchedOnline; }
			set { SetProperty(ref _fetchedOnline, value); }
		}

		[Ignore]
		public string FreeText
		{
			get { return _freeText; }
			set { SetProperty(ref _freeText, value); }
		}

		[Ignore]
		public string LabelBarcodeColon
		{
			get { return AppResources.LabelBarcodeColon; }
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { SetProperty(ref _serialNumber, value); }
		}

		public long? ServerId
		{
			get { return _serverId; }
			set { SetProperty(ref _serverId, value); }
		}

		public AssetLookupResult ToAssetLookupResult()
		{
			var assetLookupResult = AssetLookupResult.None;

			bool canCreateWorkOrder = Mxp.App.Features.CanCreateWorkOrder();
			// Since && binds tighter than ||, this reads as "creation disabled, or enabled with
			// ServerId set". With creation disabled every asset is a SearchMatch. The Barcode and
			// FreeText branches are reached only when creation is enabled and ServerId is null.
			if (canCreateWorkOrder && ServerId.HasValue || !canCreateWorkOrder)
			{
				assetLookupResult = AssetLookupResult.SearchMatch;
			}
			else if (!string.IsNullOrEmpty(Barcode))
			{
				assetLookupResult = AssetLookupResult.Barcode;
			}
			else if (!string.IsNullOrEmpty(FreeText))
			{
				assetLookupResult = AssetLookupResult.FreeText;
			}

			return assetLookupResult;
		}
	}
}
