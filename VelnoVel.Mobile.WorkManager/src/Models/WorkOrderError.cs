/*
 * Stores one error message with its classification and type for a user profile connection. The
 * error is tied through nullable ids to a work order, downtime, task, labour line, spare line or
 * document. Only UserProfileConnectionId is non-nullable among the links. Each setter stores
 * through the base SetProperty with the property name.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class WorkOrderError : Entity
	{
    private ErrorClassification _classification;
    private int? _documentId;
    private string _error;
    private ErrorType _errorType;
    private int? _id;
    private int _userProfileConnectionId;
    private int? _workOrderDowntimeId;
    /// <summary>
    /// Nullable here, unlike WorkOrderId in WorkOrderChangeLogEntry, so an error need not name a
    /// work order.
    /// </summary>
    private int? _workOrderId;
    private int? _workTaskId;
    private int? _workTaskLabourId;
    private int? _workTaskSpareId;

    public ErrorClassification Classification
    {
      get { return _classification; }
      set { SetProperty( ref _classification, value, "Classification" ); }
    }

    public int? DocumentId
    {
      get { return _documentId; }
      set { SetProperty( ref _documentId, value, "DocumentId" ); }
    }

    public string Error
    {
      get { return _error; }
      set { SetProperty( ref _error, value, "Error" ); }
    }

    public ErrorType ErrorType
    {
      get { return _errorType; }
      set { SetProperty( ref _errorType, value, "ErrorType" ); }
    }

    /// <summary>
    /// Nullable id with no PrimaryKey attribute in this class, unlike WorkOrderDocument.Id.
    /// </summary>
    public int? Id
    {
      get { return _id; }
      set { SetProperty( ref _id, value, "Id" ); }
    }

    public int UserProfileConnectionId
    {
      get { return _userProfileConnectionId; }
      set { SetProperty( ref _userProfileConnectionId, value, "UserProfileConnectionId" ); }
    }

    public int? WorkOrderDowntimeId
    {
      get { return _workOrderDowntimeId; }
      set { SetProperty( ref _workOrderDowntimeId, value, "WorkOrderDowntimeId" ); }
    }

    public int? WorkOrderId
    {
      get { return _workOrderId; }
      set { SetProperty( ref _workOrderId, value, "WorkOrderId" ); }
    }

    public int? WorkTaskId
    {
      get { return _workTaskId; }
      set { SetProperty( ref _workTaskId, value, "WorkTaskId" ); }
    }

    public int? WorkTaskLabourId
    {
      get { return _workTaskLabourId; }
      set { SetProperty( ref _workTaskLabourId, value, "WorkTaskLabourId" ); }
    }

    public int? WorkTaskSpareId
    {
      get { return _workTaskSpareId; }
      set { SetProperty( ref _workTaskSpareId, value, "WorkTaskSpareId" ); }
    }
  }
}
