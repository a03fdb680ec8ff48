/*
 * Wraps one spare as a selectable list row, or as a group header when a non-empty title is given.
 * The constructor builds the quantity text once. The errors command builds an error path from the
 * spare's connection, work order and id, fetches that spare's errors from the offline store, and
 * opens the error list only when the fetch is valid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
  public class SpareItemViewModel : BindableObject, ISelectable
  {
    private string _groupTitle;
    private bool _isGroup;
    private IMvxAsyncCommand _showErrorsCommand;
    private string _sparesQuantity;

    private readonly IOfflineStore _offlineStore;
    private bool _isSelected;



    public SpareItemViewModel (
      IOfflineStore offlineStore,
      WorkTaskSpare spare,
      double spareQuantity,
      string groupTitle = null )
    {
      _offlineStore = offlineStore;
      Spare = spare;
      // The invariant culture keeps '.' as the decimal separator. Example: 2.5 and "EA" gives "2.5
      // EA", and an empty unit code gives "2.5 " trimmed to "2.5". A null spare gives an empty
      // string.
      SparesQuantity = spare == null ? "" : (spareQuantity.ToString ( CultureInfo.InvariantCulture ) + " " + spare.UnitCode).Trim ( ' ' );
      GroupTitle = groupTitle;
      // Any non-empty title makes the row a group.
      IsGroup = !string.IsNullOrEmpty ( groupTitle );
      ShowErrorsCommand = new MvxAsyncCommand ( ShowErrorsAsync );
    }

    public string GroupTitle
    {
      get { return _groupTitle; }
      set { SetProperty ( ref _groupTitle, value ); }
    }
    public bool IsGroup
    {
      get { return _isGroup; }
      set { SetProperty ( ref _isGroup, value ); }
    }
    public IMvxAsyncCommand ShowErrorsCommand
    {
      get { return _showErrorsCommand; }
      set { SetProperty ( ref _showErrorsCommand, value ); }
    }

    public WorkTaskSpare Spare { get; set; }

    public string SparesQuantity
    {
      get { return _sparesQuantity; }
      set { SetProperty ( ref _sparesQuantity, value ); }
    }

    private async Task ShowErrorsAsync ()
    {
      var results = new Notification ();
      var errors = new List<WorkOrderError> ();
      // This needs a non-null Spare with an Id value. A failed fetch shows nothing, and the
      // command simply ends.
      errors.AddRange ( await _offlineStore.Errors.FetchErrorsAsync ( ErrorPathBuilder.ForTaskSpare ( Spare.UserProfileConnectionId, Spare.WorkOrderId, Spare.Id.Value ), results ) );
      if ( results.IsValid () ) {
        Mxp.App.NavigationService ().ShowWorkOrderErrors ( errors );
      }
    }

    public long Id => Spare.Id.Value;

    public bool IsSelected
    {
      get { return _isSelected; }
      set { SetProperty(ref _isSelected, value); }
    }
  }
}
