/*
 * Records one change made to a work order, stored in the "WorkOrderChangeLog" table through the
 * SQLite attributes. The constructor fills the fields every entry needs: work order, change kind,
 * date, optional document and snapshot, with GPS optional. The task, labour, spare, downtime,
 * reason and barcode fields are set afterwards through their properties. Every setter stores its
 * value through the base Entity helpers and passes the property name. IsMatch decides whether two
 * entries describe the same change to the same item.
 */
using System;
using SQLite;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
  [Table( "WorkOrderChangeLog" )]
  public sealed class WorkOrderChangeLogEntry : Entity
  {
    private BarcodeInputMethodType? _barcodeInputMethod;
    private ChangeType _change;
    private DateTime? _changeDate;
    private string _changeReason;
    private int? _documentId;
    private string _gpsPosition;
    private int? _id;
    private int? _preconfiguredReasonId;
    private long? _preconfiguredReasonServerId;
    private Guid _snapshotId;
    private int? _taskId;
    private int? _taskLabourId;
    private int? _taskSpareId;
    private int? _workOrderDowntimeId;
    private int _workOrderId;

    /// <summary>
    /// Sets the common fields through the public setters rather than the backing fields, so the
    /// same base-class setter logic runs as for later edits. GPS position defaults to null when not
    /// given.
    /// </summary>
    public WorkOrderChangeLogEntry( int workOrderId, ChangeType change, DateTime changeDate, int? documentId, Guid snapshotId, string gpsPosition = null )
    {
      WorkOrderId = workOrderId;
      Change = change;
      ChangeDate = changeDate;
      DocumentId = documentId;
      SnapshotId = snapshotId;
      GpsPosition = gpsPosition;
    }

    /// <summary>
    /// Parameterless constructor for creation without arguments, such as sqlite-net materialising
    /// rows, which needs a new() type for its generic queries.
    /// </summary>
    public WorkOrderChangeLogEntry() { }

    public BarcodeInputMethodType? BarcodeInputMethod
    {
      get { return _barcodeInputMethod; }
      set { SetProperty( ref _barcodeInputMethod, value, "BarcodeInputMethod" ); }
    }

    public ChangeType Change
    {
      get { return _change; }
      set { SetProperty( ref _change, value, "Change" ); }
    }

    public DateTime? ChangeDate
    {
      get { return _changeDate; }
      // Uses SetDateTimeProperty instead of SetProperty, unlike the other fields in this class.
      set { SetDateTimeProperty( ref _changeDate, value, "ChangeDate" ); }
    }

    public string ChangeReason
    {
      get { return _changeReason; }
      set { SetProperty( ref _changeReason, value, "ChangeReason" ); }
    }

    public int? DocumentId
    {
      get { return _documentId; }
      set { SetProperty( ref _documentId, value, "DocumentId" ); }
    }

    public string GpsPosition
    {
      get { return _gpsPosition; }
      set { SetProperty( ref _gpsPosition, value, "GpsPosition" ); }
    }

    /// <summary>
    /// Table primary key. It is nullable and carries no AutoIncrement attribute here.
    /// </summary>
    [PrimaryKey]
    public int? Id
    {
      get { return _id; }
      set { SetProperty( ref _id, value, "Id" ); }
    }

    public int? PreconfiguredReasonId
    {
      get { return _preconfiguredReasonId; }
      set { SetProperty( ref _preconfiguredReasonId, value, "PreconfiguredReasonId" ); }
    }

    public long? PreconfiguredReasonServerId
    {
      get { return _preconfiguredReasonServerId; }
      set { SetProperty( ref _preconfiguredReasonServerId, value, "PreconfiguredReasonServerId" ); }
    }

    public Guid SnapshotId
    {
      get { return _snapshotId; }
      set { SetProperty( ref _snapshotId, value, "SnapshotId" ); }
    }

    public int? TaskId
    {
      get { return _taskId; }
      set { SetProperty( ref _taskId, value, "TaskId" ); }
    }

    public int? TaskLabourId
    {
      get { return _taskLabourId; }
      set { SetProperty( ref _taskLabourId, value, "TaskLabourId" ); }
    }

    public int? TaskSpareId
    {
      get { return _taskSpareId; }
      set { SetProperty( ref _taskSpareId, value, "TaskSpareId" ); }
    }

    public int? WorkOrderDowntimeId
    {
      get { return _workOrderDowntimeId; }
      set { SetProperty( ref _workOrderDowntimeId, value, "WorkOrderDowntimeId" ); }
    }

    public int WorkOrderId
    {
      get { return _workOrderId; }
      set { SetProperty( ref _workOrderId, value, "WorkOrderId" ); }
    }

    /// <summary>
    /// Compares only the change kind and the ids that name the changed item (work order, document,
    /// task, labour, spare, downtime); date, snapshot, reason, GPS, barcode method and the entry's
    /// own Id are ignored. Nullable ids use C# lifted equality, so two nulls match and null against
    /// a value does not. For example, two Edit entries for work order 5 with TaskId 3 and every
    /// other id null match even if made at different times. A null argument throws
    /// NullReferenceException.
    /// </summary>
    public bool IsMatch( WorkOrderChangeLogEntry entryToCompare )
    {
      return
        ( Change == entryToCompare.Change ) && ( WorkOrderId == entryToCompare.WorkOrderId ) && ( DocumentId == entryToCompare.DocumentId ) && ( TaskId == entryToCompare.TaskId ) && ( TaskLabourId == entryToCompare.TaskLabourId ) && ( TaskSpareId == entryToCompare.TaskSpareId ) && ( WorkOrderDowntimeId == entryToCompare.WorkOrderDowntimeId );
    }
  }
}
