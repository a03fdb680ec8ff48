/*
 * Stored entity that pairs a document id with its name, and shows the name without its extension.
 */
using SQLite;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using System.IO;

namespace VelnoVel.Mobile.WorkManager.Models
{
  public class WorkOrderDocumentLaunchState : Entity
  {
    private int _documentId;
    private string _documentName;

    public int DocumentId
    {
      get { return _documentId; }
      set { SetProperty( ref _documentId, value, "DocumentId" ); }
    }

    public string DocumentName
    {
      get { return _documentName; }
      set { SetProperty( ref _documentName, value, "DocumentName" ); }
    }

    [Ignore]
    public string DocumentNameWithoutExtension
    {
      // Not stored. Path.GetFileNameWithoutExtension turns "manual.pdf" into "manual" and returns
      // null for a null name.
      get { return Path.GetFileNameWithoutExtension( DocumentName ); }
    }
  }
}
