using System;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a dialog fragment that displays a help page.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.HelpPageFragment")]
	public class HelpPageFragment : MxpDialogFragment<HelpViewModel>
	{
		private WebView _webView;
		private Button _buttonOk;

		/// <summary>
		/// Initializes a new instance of the <see cref="HelpPageFragment"/> class.
		/// </summary>
		public HelpPageFragment()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HelpPageFragment"/>
		/// instance with the specified handle to the underlying Android instance.
		/// </summary>
		/// <param name="javaReference"></param>
		/// <param name="transfer"></param>
		public HelpPageFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Called to do initial creation of a fragment.
		/// This is called after OnAttach(Activity) and before OnCreateView(LayoutInflater, ViewGroup, Bundle).
		/// </summary>
		/// <param name="savedInstanceState">Fragment saved instance state.</param>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Back presses and taps outside the dialog do not close it, so the OK button is the
			// only way this view dismisses it.
			Cancelable = false;
		}

		/// <summary>
		/// Called to have the fragment instantiate its user interface view.
		/// </summary>
		/// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment,</param>
		/// <param name="container">This is the parent view that the fragment's UI should be attached to.</param>
		/// <param name="savedInstanceState">Fragment savedInstanceState</param>
		/// <returns>Return the View for the fragment's UI, or null.</returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = BindingInflate(Resource.Layout.fragment_help_page, inflater, container, false);

			// Find the web view.
			_webView = view.FindViewById<WebView>(Resource.Id.help_web_view);
			// Page navigation inside the web view is handled by GooglePlayWebViewClient.
			_webView.SetWebViewClient(new GooglePlayWebViewClient());

			_buttonOk = view.FindViewById<Button>(Resource.Id.help_page_button_ok);
			// View mode shows "OK" and every other page mode shows "Got it"; both buttons simply
			// dismiss the dialog.
			_buttonOk.Text = ViewModel.PageMode == HelpPageMode.GeneralUse ? CoreResources.ButtonOk : AppResources.ButtonGotIt;
			_buttonOk.Click += (sender, e) =>
			{
				Dismiss();
			};

			// Load the web view.
			var url = ViewModel.HtmlPage;
			// The URL comes from the view model and is loaded as is.
			_webView.LoadUrl(url);

			// Allow javascript on the web view.
			_webView.Settings.DomStorageEnabled = true;
			_webView.Settings.JavaScriptEnabled = true;

			return view;
		}

		/// <summary>
		/// Called when the Fragment is visible to the user.
		/// This is generally tied to the Activity's OnStart method, except that it can be called 
		/// as part of onCreateView(LayoutInflater, ViewGroup, Bundle) even before the containing Activity is displayed.
		/// </summary>
		public override void OnResume()
		{
			// Size the dialog fragment according to the layout.
			if (Resources.GetBoolean(Resource.Boolean.isSplitLayout))
			{
				// Wide layouts take 75% of the width and other layouts take 75% of the height.
				this.SetWidth(0.75f);
			}
			else
			{
				this.SetHeight(0.75f);
			}

			// Once calculated, call the base class.
			base.OnResume();
		}
	}
}
