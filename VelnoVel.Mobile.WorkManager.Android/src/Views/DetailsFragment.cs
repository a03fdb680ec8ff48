/*
 * Shows a work order as a tabbed pager with a progress bar and an options menu of attach, delete
 * and grouping items. OnCreateView inflates the layout and keeps the tab layout and progress bar.
 * OnActivityCreated then builds the pager from the tabs in the user-interface profile and restores
 * the saved suspended-navigation flag. Resume reselects a remembered tab and subscribes to
 * progress events; pause records the current tab and disposes that subscription. Suspending
 * navigation hides the tabs and stops paging until navigation is resumed.
 */
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Profiles;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.DetailsFragment")]
  public class DetailsFragment : VelnoVel.Mobile.Core.Views.Fragments.MxpContainerFragment
  {
    /// <summary>
    /// The Bundle key under which OnSaveInstanceState stores NavigationSuspended and
    /// OnActivityCreated reads it back.
    /// </summary>
    private const string NavigationSuspendedKey = "__NavSuspended";
    private Android.Views.View _detailsLayout;
    private bool _navigationSuspended;
    private Android.Widget.ProgressBar _progressBar;
    private Google.Android.Material.Tabs.TabLayout _tabLayout;
    public DetailsFragment() : base()
    {
    }

    public DetailsFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public VelnoVel.Mobile.WorkManager.ViewModels.IDetailsViewModel DetailsViewModel
    {
      get
      {
        return ViewModel as IDetailsViewModel;
      }
    }

    /// <summary>
    /// Created in OnResume and disposed in OnPause, so a subscription lives only while the fragment
    /// is resumed.
    /// </summary>
    private MvxSubscriptionToken DetailsProgressEventToken
    {
      get; set;
    }

    private IMxpFragmentPager FragmentPager
    {
      get; set;
    }

    /// <summary>
    /// The setter acts only on a real change, so setting the same value again does nothing.
    /// Resuming also resets the action bar title to the work order's Code. Both branches need
    /// _tabLayout and FragmentPager to be set, and the cast throws unless the view pager is an
    /// MxpViewPager.
    /// </summary>
    private bool NavigationSuspended
    {
      get
      {
        return _navigationSuspended;
      }
      set
      {
        if (_navigationSuspended != value)
        {
          _navigationSuspended = value;
          if (_navigationSuspended)
          {
            _tabLayout.Visibility = ViewStates.Gone;
            ((MxpViewPager)FragmentPager.ViewPager).IsPagingSuspended = true;
          }
          else
          {
            SupportActionBar.Title = DetailsViewModel.WorkOrder.Code;
            _tabLayout.Visibility = ViewStates.Visible;
            ((MxpViewPager)FragmentPager.ViewPager).IsPagingSuspended = false;
          }
        }
      }
    }

    public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
    {
      base.OnActivityCreated(savedInstanceState);
      var viewPager = _detailsLayout.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(VelnoVel.Mobile.WorkManager.Resource.Id.Pager);

      // The pager must exist before NavigationSuspended is restored below, because the setter uses
      // FragmentPager.
      FragmentPager = WorkOrderTabsBuilder.Build(MxpFragmentPager.CreatePager(this, viewPager, null), VelnoVel.Mobile.Core.Mxp.App.State().WorkManagerProfile);
      FragmentPager.OnCreate(savedInstanceState);

      // A fresh start restores nothing. Restoring false equals the default, so the setter does
      // nothing.
      if (savedInstanceState != null)
      {
        NavigationSuspended = savedInstanceState.GetBoolean(NavigationSuspendedKey, false);
      }

      _tabLayout.SetupWithViewPager(FragmentPager.ViewPager);
    }

    /// <summary>
    /// Back presses go to the current tab fragment; when no tab is current, the result is false.
    /// </summary>
    public override bool OnBackPressed()
    {
      var result = false;
      var fragment = FragmentPager.CurrentFragment;
      if (fragment != null)
      {
        result = fragment.OnBackPressed();
      }
      return result;
    }

    public override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      HasOptionsMenu = true;
    }

    public override void OnCreateOptionsMenu(Android.Views.IMenu menu, Android.Views.MenuInflater inflater)
    {
      base.OnCreateOptionsMenu(menu, inflater);
      inflater.Inflate(Resource.Menu.details, menu);

      menu.TranslateItem(Resource.Id.Grouping, AppResources.GroupingAndSortingTitle);
      menu.TranslateItem(Resource.Id.Attach, AppResources.ButtonAttach);
      menu.TranslateItem(Resource.Id.TakePhoto, AppResources.ButtonTakePhoto);
      menu.TranslateItem(Resource.Id.AttachPhoto, AppResources.AttachPhoto);
      menu.TranslateItem(Resource.Id.AttachFile, AppResources.AttachFile);
      menu.TranslateItem(Resource.Id.AttachTemplate, AppResources.AttachTemplate);

      // True only when a work order is loaded and has no ServerId. Then Delete shows the
      // delete-offline-work-order text; otherwise it shows the undo-offline-changes text.
      var DetailsTabSelected = DetailsViewModel?.WorkOrder != null && !DetailsViewModel.WorkOrder.ServerId.HasValue;
      menu.TranslateItem(Resource.Id.Delete, DetailsTabSelected ? AppResources.ButtonDeleteOfflineWorkOrder : AppResources.ButtonUndoWorkOrderOfflineChanges);

      menu.TranslateItem(Resource.Id.AttachVoiceRecording, AppResources.ButtonAttachVoiceRecording);
    }

    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
      _detailsLayout = BindingInflate(Resource.Layout.view_details, inflater, container, false);
      _tabLayout = _detailsLayout.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.Tabs);
      _progressBar = _detailsLayout.FindViewById<Android.Widget.ProgressBar>(Resource.Id.Progress);
      _progressBar.IndeterminateDrawable = new MxpSmoothProgressDrawable.Builder(Activity)
        .Interpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator())
        .Build();
      return _detailsLayout;
    }

    public override void OnDestroyView()
    {
      FragmentPager.ViewPager.Adapter = null;
      base.OnDestroyView();
    }

    /// <summary>
    /// Each handled item runs one view model command and returns true. Delete runs
    /// ProcessUndoOfflineChangesCommand whichever text it shows, and any other item goes to the
    /// base.
    /// </summary>
    public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
    {
      switch (item.ItemId)
      {
        case Resource.Id.AttachFile:
          DetailsViewModel.AttachDocumentCommand.Execute();
          return true;
        case Resource.Id.TakePhoto:
          DetailsViewModel.TakePhotoCommand.Execute();
          return true;
        case Resource.Id.AttachPhoto:
          DetailsViewModel.AttachPhotoCommand.Execute();
          return true;
        case Resource.Id.AttachVoiceRecording:
          DetailsViewModel.AttachVoiceRecordingCommand.Execute();
          return true;
        case Resource.Id.AttachTemplate:
          DetailsViewModel.AttachTemplateCommand.Execute();
          return true;
        case Resource.Id.Delete:
          DetailsViewModel.ProcessUndoOfflineChangesCommand.Execute();
          return true;
      }
      return base.OnOptionsItemSelected(item);
    }

    public override void OnPause()
    {
      // StartTab keeps the current tab index so OnResume can return to it. The token disposed here
      // is the one OnResume created.
      DetailsViewModel.StartTab = FragmentPager.CurrentItem;
      FragmentPager.OnPause();
      DetailsProgressEventToken.Dispose();
      base.OnPause();
    }

    public override void OnPrepareOptionsMenu(Android.Views.IMenu menu)
    {
      base.OnPrepareOptionsMenu(menu);
      if (DetailsViewModel == null)
      {
        return;
      }

      // While navigation is suspended, Attach and Delete are hidden. Attach also needs
      // AttachDocumentCommand to be executable, and Grouping is always hidden.
      menu.SetItemVisible(Resource.Id.Attach, !NavigationSuspended && DetailsViewModel.AttachDocumentCommand.CanExecute());
      menu.SetItemVisible(Resource.Id.Delete, !NavigationSuspended);
      menu.SetItemVisible(Resource.Id.Grouping, false);
    }

    public override void OnResume()
    {
      base.OnResume();
      FragmentPager.OnResume();
      // A stored StartTab is used once: the tab is selected and StartTab is cleared, so a later
      // resume does not jump back to it.
      if (DetailsViewModel?.StartTab != null)
      {
        FragmentPager.SelectFragment(DetailsViewModel.StartTab.Value);
        DetailsViewModel.StartTab = null;
      }

      DetailsProgressEventToken = VelnoVel.Mobile.Core.Mxp.Messenger.SubscribeOnMainThread<DetailsProgressEvent>(OnDetailsProgressEvent);
    }

    public override void OnSaveInstanceState(Android.OS.Bundle outState)
    {
      outState.PutBoolean(NavigationSuspendedKey, NavigationSuspended);

      base.OnSaveInstanceState(outState);
    }

    /// <summary>
    /// EnterEditMode and SuspendNavigation both set the flag to true; ExitEditMode and
    /// ResumeNavigation both set it to false.
    /// </summary>
    public void EnterEditMode()
    {
      NavigationSuspended = true;
    }

    public void ExitEditMode()
    {
      NavigationSuspended = false;
    }

    public void ResumeNavigation()
    {
      NavigationSuspended = false;
    }

    public void SuspendNavigation()
    {
      NavigationSuspended = true;
    }

    protected override void OnChangePresentation(Core.Views.IMxpPresentationHint hint)
    {
      base.OnChangePresentation(hint);
      // After the base has handled the hint, a SelectTabHint switches the pager to the tab at its
      // Position.
      if (hint is SelectTabHint selectTabHint)
      {
        FragmentPager.SelectFragment(selectTabHint.Position);
      }
    }

    /// <summary>
    /// Called on the main thread through the messenger subscription. When ShowProgress is false,
    /// the bar is set to Gone and takes no layout space.
    /// </summary>
    private void OnDetailsProgressEvent(DetailsProgressEvent @event)
    {
      if (_progressBar != null)
      {
        _progressBar.Visibility = @event.Args.ShowProgress
          ? ViewStates.Visible
          : ViewStates.Gone;
      }

      if (DetailsViewModel != null)
      {
        // Ensure that the options menu is re-created.
        (Activity as Android.App.Activity)?.InvalidateOptionsMenu();
      }
    }
  }

  /// <summary>
  /// Keeps only the profile elements with one of the five work-order tab ids, sorts them by
  /// Sequence and hands their ids to the pager in that order. For example, TasksTab at Sequence 1
  /// and DetailsTab at Sequence 2, with the other tabs absent, give WorkOrder_TasksTab then
  /// WorkOrder_DetailsTab. Because OrderBy is stable, elements with equal Sequence keep their
  /// profile order.
  /// </summary>
  public static class WorkOrderTabsBuilder
  {
    public static IMxpFragmentPager Build(IMxpFragmentPager pager, IUserInterfaceProfile profile)
    {
      var targetElements = profile.Elements.Where(x => x.Id == "WorkOrder_DetailsTab" ||
      x.Id == "WorkOrder_FeedbackTab" ||
      x.Id == "WorkOrder_TasksTab" ||
      x.Id == "WorkOrder_LabourTab" ||
      x.Id == "WorkOrder_DocumentsTab").OrderBy(x => x.Sequence);

      pager.WithFragments(targetElements.Select(x => x.Id).ToArray());
      return pager;
    }
  }
}
