/*
 * Barcode scan screen for assets, adding only constructors to BarcodeScanFragment.
 */
using System;

using Android.Runtime;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.AssetScanFragment")]
	public class AssetScanFragment : BarcodeScanFragment
	{
		public AssetScanFragment()
		{
		}

		public AssetScanFragment(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}
	}
}
