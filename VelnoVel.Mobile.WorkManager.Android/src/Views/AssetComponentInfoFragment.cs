/*
 * Shows the asset component detail screen: it inflates a bound layout, gives the progress bar a
 * smooth accelerate-decelerate indeterminate animation, and sets the up indicator to the component
 * detail title. After the view exists it clicks the path toggle button once, so the screen opens
 * in the toggled state. The two view fields are set in OnCreateView and used in OnViewCreated,
 * which the fragment lifecycle runs afterward.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Views
{
	[Register("velnovel.mobile.workmanager.views.AssetComponentInfoFragment")]
	public class AssetComponentInfoFragment : MxpFragment
	{
		public AssetComponentInfoFragment()
		{
		}

		public AssetComponentInfoFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override string ViewModelTag
		{
			get { return "ViewAssetComponentInfo"; }
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			this.SetHomeAsUpIndicator(AppResources.TitleComponentDetail);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The fragment adds no items to the options menu.
			HasOptionsMenu = false;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View v = BindingInflate(VelnoVel.Mobile.WorkManager.Resource.Layout.AssetComponentInfoFragment, inflater, container, false);

			_buttonToggleComponentPathVisible = v.FindViewById<MxpFlipButton>(Resource.Id.button_toggle_component_path_visible);
			_progressBar = v.FindViewById<ProgressBar>(Resource.Id.progress_bar);

			_progressBar.IndeterminateDrawable = new MxpSmoothProgressDrawable.Builder(Activity)
				.Interpolator(new AccelerateDecelerateInterpolator())
				.Build();

			return v;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Simulated click flips the toggle's starting state; it relies on the field set in
			// OnCreateView.
			_buttonToggleComponentPathVisible.PerformClick();
		}

		private MxpFlipButton _buttonToggleComponentPathVisible;
		private ProgressBar _progressBar;
	}
}
