/*
 * Holds a file attachment's server-side metadata: id, name, size, type, owning record and two
 * version counters. It implements the HTTP entity interfaces. Every setter stores through the base
 * SetProperty with the property name.
 */
using System;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Core.Net.Http.Formatting;

namespace VelnoVel.Mobile.WorkManager.Models
{
  public class WorkOrderFileAttachment : Entity, IHttpIdentityEntity, IHttpVersionEntity, IHttpEntity
  {
    private int _contentVersion;
    private string _fileName;
    private long _fileSize;
    private string _fileType;
    private long? _id;
    private long _recordId;
    private int _version;

    /// <summary>
    /// Nullable long id, wider than the int? local ids used by the other entities in these files.
    /// </summary>
    public long? Id
    {
      get { return _id; }
      set { SetProperty( ref _id, value, "Id" ); }
    }

    /// <summary>
    /// No constructor sets this, so Version and ContentVersion both start at 0, unlike
    /// WorkOrderDocument, which starts Version at 1.
    /// </summary>
    public int Version
    {
      get { return _version; }
      set { SetProperty( ref _version, value, "Version" ); }
    }

    public int ContentVersion
    {
      get { return _contentVersion; }
      set { SetProperty( ref _contentVersion, value, "ContentVersion" ); }
    }

    public string FileName
    {
      get { return _fileName; }
      set { SetProperty( ref _fileName, value, "FileName" ); }
    }

    public long FileSize
    {
      get { return _fileSize; }
      set { SetProperty( ref _fileSize, value, "FileSize" ); }
    }

    public string FileType
    {
      get { return _fileType; }
      set { SetProperty( ref _fileType, value, "FileType" ); }
    }

    public long RecordId
    {
      get { return _recordId; }
      set { SetProperty( ref _recordId, value, "RecordId" ); }
    }
  }
}
