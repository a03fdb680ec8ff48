using System;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
	/// <summary>
	/// Represents a fragment that allows managing work order photos.
	/// </summary>
	[Android.Runtime.Register("velnovel.mobile.workmanager.views.WorkOrderCreateAttachPhotoFragment")]
	public class WorkOrderCreateAttachPhotoFragment : MxpWizardStepFragment
	{
		/// <summary>
		/// Set on every OnCreateView and returned as the fragment's root view.
		/// </summary>
		private View _detailsLayout;

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkOrderCreateAttachPhotoFragment"/> class.
		/// </summary>
		public WorkOrderCreateAttachPhotoFragment()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkOrderCreateAttachPhotoFragment"/>
		/// instance with the specified handle to the underlying Android instance.
		/// </summary>
		/// <param name="javaReference"></param>
		/// <param name="transfer"></param>
		public WorkOrderCreateAttachPhotoFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Gets the view model tag.
		/// </summary>
		public override string ViewModelTag => "WorkOrderCreateAttachPhoto";

		/// <summary>
		/// Gets the work order create view model.
		/// </summary>
		private IWorkOrderCreateViewModel WorkOrderCreateViewModel => ViewModel as IWorkOrderCreateViewModel;

		/// <summary>
		/// Called to do initial creation of a fragment. 
		/// This is called after OnAttach(Activity) and before OnCreateView(LayoutInflater, ViewGroup, Bundle).
		/// </summary>
		/// <param name="savedInstanceState">Fragment saved instance state.</param>
		public override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Without this flag Android never calls OnCreateOptionsMenu, so the take photo, attach
			// and voice note actions would not appear.
			HasOptionsMenu = true;
		}

		/// <summary>
		/// Initializes the contents of the Fragment host's standard options menu.
		/// </summary>
		/// <param name="menu">The options menu in which you place your items.</param>
		/// <param name="inflater">Menu inflater.</param>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Base invocation.
			base.OnCreateOptionsMenu(menu, inflater);
			// Item titles are replaced after inflation so the menu text comes from AppResources
			// rather than from the menu XML.
			inflater.Inflate(Resource.Menu.work_create_photo_menu, menu);
			menu.TranslateItem(Resource.Id.work_create_attach_photo_take_photo, AppResources.ButtonTakePhoto);
			menu.TranslateItem(Resource.Id.work_create_attach_photo_photo_library, AppResources.ButtonAttach);
			menu.TranslateItem(Resource.Id.work_create_attach_photo_attach_voice, AppResources.ButtonAttachVoiceRecording);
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
			_detailsLayout = BindingInflate(Resource.Layout.fragment_work_order_create_attach_photo, inflater, container, false);

			var listView = _detailsLayout.FindViewById<MxpRecyclerView>(Resource.Id.pickEmailRecyclerView);
			// The adapter shares the fragment's binding context, so photo items bind against the
			// same view model.
			var adapter = new WorkOrderPhotosAdapter((IMvxAndroidBindingContext) BindingContext);
			listView.Adapter = adapter;

			// Split layouts show photos two per row; otherwise the list keeps the layout manager
			// defined for it in the layout.
			if (Resources.GetBoolean(Resource.Boolean.isSplitLayout))
			{
				var layoutManager = new GridLayoutManager(Context, 2);
				listView.SetLayoutManager(layoutManager);
			}

			return _detailsLayout;
		}

		/// <summary>
		/// This hook is called whenever an item in the options menu is selected.
		/// </summary>
		/// <param name="item">Used menu item.</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Handled items return true to stop further dispatch and other ids go to the base
			// class. The view model is used without a null check, so it must be an
			// IWorkOrderCreateViewModel whenever the menu is reachable.
			switch (item.ItemId)
			{
				case Resource.Id.work_create_attach_photo_take_photo:
					WorkOrderCreateViewModel.TakePhotoCommand.Execute();
					return true;
				case Resource.Id.work_create_attach_photo_photo_library:
					WorkOrderCreateViewModel.AttachPhotoCommand.Execute();
					return true;
				case Resource.Id.work_create_attach_photo_attach_voice:
					WorkOrderCreateViewModel.AttachVoiceNoteCommand.Execute();
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}
	}
}
