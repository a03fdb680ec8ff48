/*
 * Runs the voice recorder screen with its view model read as ISoundRecordViewModel. OnCreateView
 * inflates the view, wires the seek bar and asks the view model to set up its file and media. The
 * options menu adds a Save item that starts hidden. Presentation hints from the view model later
 * show or hide Save and switch the duration text between a normal and a suppressed colour.
 * Playback seeks only when a seek bar drag ends.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
  [Android.Runtime.RegisterAttribute("velnovel.mobile.workmanager.views.SoundRecordFragment")]
  public class SoundRecordFragment : VelnoVel.Mobile.Core.Views.Fragments.MxpFragment, Android.Widget.SeekBar.IOnSeekBarChangeListener
  {
    private Android.Widget.TextView _durationTimeString;
    private IMenuItem _saveMenuItem;
    /// <summary>
    /// The latest progress the seek bar reported, whether or not it came from the user; it is read
    /// when tracking stops.
    /// </summary>
    private int _seekbarProgress;
    /// <summary>
    /// The two colours ApplyDurationTimeColor chooses between for the duration text.
    /// </summary>
    private readonly Android.Graphics.Color _durationTimeStringNormalColor = Android.Graphics.Color.ParseColor("#4A4A4A");
    private readonly Android.Graphics.Color _durationTimeStringSuppressColor = Android.Graphics.Color.ParseColor("#324A4A4A");
    public SoundRecordFragment() : base()
    {
    }

    public SoundRecordFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
    {
      _seekbarProgress = progress;
    }

    public void OnStartTrackingTouch(SeekBar seekBar)
    {
    }

    public void OnStopTrackingTouch(SeekBar seekBar)
    {
      // Seeking once, with the last cached progress, when the drag ends avoids a seek for every
      // intermediate change.
      SoundRecordViewModel.PlaybackSeek(_seekbarProgress);
    }

    private ISoundRecordViewModel SoundRecordViewModel
    {
      get
      {
        return ViewModel as ISoundRecordViewModel;
      }
    }

    public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
    {
      base.OnActivityCreated(savedInstanceState);
      this.SetHomeAsUpIndicator(AppResources.LabelVoiceRecorder);
    }

    public override bool OnBackPressed()
    {
      // Returns the negation of the view model's Cleanup result.
      return !SoundRecordViewModel.Cleanup();
    }

    public override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      HasOptionsMenu = true;
    }

    public override void OnCreateOptionsMenu(Android.Views.IMenu menu, Android.Views.MenuInflater inflater)
    {
      base.OnCreateOptionsMenu(menu, inflater);
      // Without a view model, no menu is inflated and _saveMenuItem stays null.
      if (SoundRecordViewModel != null)
      {
        inflater.Inflate(Resource.Menu.soundrecord, menu);
        menu.TranslateItem(Resource.Id.Save, AppResources.ButtonSave);

        // Save is taken as the menu's first item and stays hidden until a context-menu hint shows
        // it.
        _saveMenuItem = menu.GetItem(0);
        _saveMenuItem.SetVisible(false);
      }
    }

    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
      var view = BindingInflate(Resource.Layout.fragment_sound_record, inflater, container, false);
      // Registering this fragment routes the seek bar callbacks to the three listener methods
      // above.
      view.FindViewById<SeekBar>(Resource.Id.SeekBar).SetOnSeekBarChangeListener(this);
      _durationTimeString = view.FindViewById<TextView>(Resource.Id.SoundRecordDurationTimeString);

      // _durationTimeString is found above, before ApplyDurationTimeColor needs it.
      if (SoundRecordViewModel != null)
      {
        SoundRecordViewModel.InitializeFileAndMedia();
        ApplyDurationTimeColor(SoundRecordViewModel.DurationTimeColor);
      }

      return view;
    }

    public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
    {
      if (item.ItemId == Resource.Id.Save)
      {
        SoundRecordViewModel.SaveSoundRecordingCommand.Execute();
        return true;
      }

      return base.OnOptionsItemSelected(item);
    }

    protected override void OnChangePresentation(VelnoVel.Mobile.Core.Views.IMxpPresentationHint hint)
    {
      // Both hint types are checked separately, and both are handled before the base sees the
      // hint.
      if (hint is SoundRecordContextMenuHint contextMenu)
      {
        ApplyContextMenu(contextMenu);
      }

      if (hint is SoundRecordDurationTimeColorHint color)
      {
        ApplyDurationTimeColor(color.Color);
      }

      base.OnChangePresentation(hint);
    }

    private void ApplyContextMenu(SoundRecordContextMenuHint contextMenuHint)
    {
      // Any context menu other than HideContextMenu shows Save. This needs the options menu to exist first,
      // or _saveMenuItem is null.
      if (contextMenuHint.ContextMenu == SoundRecordContextMenu.HideContextMenu)
      {
        _saveMenuItem.SetVisible(false);
      }
      else
      {
        _saveMenuItem.SetVisible(true);
      }
    }

    private void ApplyDurationTimeColor(SoundRecordDurationTimeColor color)
    {
      // Any value other than SuppressDurationTimeColor gets the normal colour.
      if (color == SoundRecordDurationTimeColor.SuppressDurationTimeColor)
      {
        _durationTimeString.SetTextColor(_durationTimeStringSuppressColor);
      }
      else
      {
        _durationTimeString.SetTextColor(_durationTimeStringNormalColor);
      }
    }
  }
}
