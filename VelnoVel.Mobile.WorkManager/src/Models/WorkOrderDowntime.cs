/*
 * Stores one downtime period of a work order, and registers WorkOrderDowntimeValidator in the base
 * ValidationMap when constructed. The DownFrom and DownTo setters recompute Duration, in whole
 * minutes, each time either end changes. Changing the time-loss reason id or server id announces
 * the reason code and description, although those are stored separately. Notes stores blank input
 * as null.
 */
using System;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Validators;
using VelnoVel.Core.Validations;

namespace VelnoVel.Mobile.WorkManager.Models
{
  public class WorkOrderDowntime : Entity, IDownloadModel
  {
    private DateTime? _downFrom;
    private string _timeLossReasonCode;
    private string _timeLossReasonDescription;
    private int? _timeLossReasonId;
    private long? _timeLossReasonServerId;
    private DateTime? _downTo;
    private int? _duration;
    private int _errorCount;
    private int? _id;
    private string _notes;
    private int? _parentId;
    private long? _serverId;
    private long? _parentServerId;
    private int _userProfileConnectionId;
    private int _version;
    private bool _pendingDeletion;

    public WorkOrderDowntime()
      : base()
    {
      // Each instance registers the validator in its own ValidationMap at construction.
      ValidationMap.Add<WorkOrderDowntimeValidator>();
    }

    public DateTime? DownFrom
    {
      get
      {
        return _downFrom;
      }

      set
      {
        // After storing the start, Duration is recomputed from both ends, then announced again
        // explicitly after its own setter.
        SetDateTimeProperty( ref _downFrom, value, "DownFrom" );
        Duration = RecalculateDowntimeDuration( DownFrom, DownTo );
        OnPropertyChanged( "Duration" );
      }
    }

    public string TimeLossReasonCode
    {
      get
      {
        return _timeLossReasonCode;
      }
      set
      {
        SetProperty( ref _timeLossReasonCode, value, "TimeLossReasonCode" );
      }
    }

    public string TimeLossReasonDescription
    {
      get
      {
        return _timeLossReasonDescription;
      }
      set
      {
        SetProperty( ref _timeLossReasonDescription, value, "TimeLossReasonDescription" );
      }
    }

    public int? TimeLossReasonId
    {
      get
      {
        return _timeLossReasonId;
      }

      set
      {
        // The id changes but the code and description fields are not rewritten here; only their
        // change notices are raised.
        SetProperty( ref _timeLossReasonId, value, "TimeLossReasonId" );
        OnPropertyChanged( "TimeLossReasonCode" );
        OnPropertyChanged( "TimeLossReasonDescription" );
      }
    }

    public long? TimeLossReasonServerId
    {
      get
      {
        return _timeLossReasonServerId;
      }

      set
      {
        SetProperty( ref _timeLossReasonServerId, value, "TimeLossReasonServerId" );
        OnPropertyChanged( "TimeLossReasonCode" );
        OnPropertyChanged( "TimeLossReasonDescription" );
      }
    }

    public DateTime? DownTo
    {
      get
      {
        return _downTo;
      }

      set
      {
        // Same recomputation as for DownFrom, so Duration follows whichever end was changed last.
        SetDateTimeProperty( ref _downTo, value, "DownTo" );
        Duration = RecalculateDowntimeDuration( DownFrom, DownTo );
        OnPropertyChanged( "Duration" );
      }
    }

    // Duration is in minutes
    public int? Duration
    {
      get
      {
        return _duration;
      }

      set
      {
        SetProperty( ref _duration, value, "Duration" );
      }
    }

    public int ErrorCount
    {
      get { return _errorCount; }
      set { SetProperty( ref _errorCount, value, "ErrorCount" ); }
    }

    public int? Id
    {
      get
      {
        return _id;
      }

      set
      {
        SetProperty( ref _id, value, "Id" );
      }
    }

    public string Notes
    {
      get
      {
        return _notes;
      }

      set
      {
        // Null, empty or whitespace-only input is stored as null, so "   " becomes null.
        SetProperty( ref _notes, string.IsNullOrWhiteSpace( value ) ? null : value, "Notes" );
      }
    }

    public int? ParentId
    {
      get { return _parentId; }
      set { SetProperty( ref _parentId, value, "ParentId" ); }
    }

    public long? ServerId
    {
      get { return _serverId; }
      set { SetProperty( ref _serverId, value, "ServerId" ); }
    }

    public long? ParentServerId
    {
      get { return _parentServerId; }
      set { SetProperty( ref _parentServerId, value, "ParentServerId" ); }
    }

    public int UserProfileConnectionId
    {
      get { return _userProfileConnectionId; }
      set { SetProperty( ref _userProfileConnectionId, value, "UserProfileConnectionId" ); }
    }

    public int Version
    {
      get { return _version; }
      set { SetProperty( ref _version, value, "Version" ); }
    }

    #region IDownloadModel

    public bool PendingDeletion
    {
      get { return _pendingDeletion; }
      set { SetProperty( ref _pendingDeletion, value, "PendingDeletion" ); }
    }

    #endregion

    /// <summary>
    /// Returns 0 when the end is before the start. It returns null when either end is null, because
    /// lifted subtraction gives a null TimeSpan. Otherwise it returns TotalMinutes cast to int,
    /// which drops the fraction toward zero. Example: 08:00 to 09:30:45 is 90.75 minutes, giving
    /// 90; 09:00 to 08:00 gives 0.
    /// </summary>
    private int? RecalculateDowntimeDuration( DateTime? timeStampFrom, DateTime? timeStampTo )
    {
      if ( ( timeStampTo < timeStampFrom ) && ( timeStampTo != null ) && ( timeStampFrom != null ) )
        return 0;

      // TimeStampTo - TimeStampFrom  =  Duration (in total minutes)
      var duration = ( timeStampTo - timeStampFrom );

      return (int?)duration?.TotalMinutes;
    }
  }
}
