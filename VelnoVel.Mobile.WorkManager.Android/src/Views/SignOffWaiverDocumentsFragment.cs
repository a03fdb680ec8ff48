using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a fragment that allows to preview waiver documents.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.SignOffWaiverDocumentsFragment")]
	public class SignOffWaiverDocumentsFragment : MxpWizardStepFragment
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SignOffWaiverDocumentsFragment"/> class.
		/// </summary>
		public SignOffWaiverDocumentsFragment()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignOffWaiverDocumentsFragment"/> class.
		/// </summary>
		public SignOffWaiverDocumentsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Gets the view model tag.
		/// </summary>
		public override string ViewModelTag => "SignOffWaiverDocuments";

		/// <summary>
		/// Called to have the fragment instantiate its user interface view.
		/// </summary>
		/// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment,</param>
		/// <param name="container">This is the parent view that the fragment's UI should be attached to.</param>
		/// <param name="savedInstanceState">Fragment activity savedInstanceState.</param>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base call runs only for its effects; the view it returns is not used.
			base.OnCreateView(inflater, container, savedInstanceState);
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			var view = BindingInflate(Resource.Layout.fragment_work_sign_off_documents, inflater, container, false);
			return view;
		}
	}
}
