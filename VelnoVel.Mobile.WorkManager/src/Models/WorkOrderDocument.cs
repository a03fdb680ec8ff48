/*
 * Holds a work order's document record in the "WorkOrderDocuments" table, carrying both local ids
 * and server-side ids. Extension and FileName are derived from Name and marked [Ignore], so
 * sqlite-net stores no column for them. The Name setter raises change notices for both so bound
 * views refresh. A new instance starts at Version 1 and ContentVersion 0. AsDownloadDocument turns
 * a stored record into a DownloadDocumentRequest, picking which server ids to send from the
 * document's classification.
 */
using System;
using System.IO;
using SQLite;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Core.Net.Http.Formatting;

namespace VelnoVel.Mobile.WorkManager.Models
{
  [Table( "WorkOrderDocuments" )]
  public class WorkOrderDocument : Entity, IHttpVersionEntity, IHttpEntity, IMobileDocument
  {
    private DocumentClassification _classification;
    private string _code;
    private int? _contentVersion;
    private string _description;
    private int _errorCount;
    private bool _hasContent;
    private int? _id;
    private int? _mandatorySharedDocumentId;
    private string _name;
    private int? _parentId;
    private bool _pendingDeletion;
    private long? _serverId;
    private long? _serverStandardDocumentId;
    private long? _serverWorkOrderId;
    private long? _size;
    private long? _standardDocumentRecordFileId;
    private string _url;
    private int? _userProfileConnectionId;
    private int _version;
    private DocumentWaiverOption _waiverResult;
    private int? _tempFileId;
    private string _serverTemporaryDocumentId;

    /// <summary>
    /// Starts Version at 1 and ContentVersion at 0; every other field keeps its type default.
    /// </summary>
    public WorkOrderDocument()
      : base()
    {
      _version = 1;
      _contentVersion = 0;
    }

    public int Version
    {
      get { return _version; }
      set { SetProperty( ref _version, value, "Version" ); }
    }

    /// <summary>
    /// Not stored. Path.GetExtension gives ".pdf" for "report.pdf", an empty string when the name
    /// has no extension, and null when Name is null.
    /// </summary>
    [Ignore]
    public string Extension
    {
      get { return Path.GetExtension( _name ); }
    }

    public string Name
    {
      get { return _name; }
      set
      {
        // FileName and Extension are computed from Name, so a rename also announces those two
        // properties.
        SetProperty( ref _name, value, "Name" );
        OnPropertyChanged( "FileName", true );
        OnPropertyChanged( "Extension", true );
      }
    }

    public string Url
    {
      get { return _url; }
      set { SetProperty( ref _url, value, "Url" ); }
    }

    public DocumentClassification Classification
    {
      get { return _classification; }
      set { SetProperty( ref _classification, value, "Classification" ); }
    }

    public string Code
    {
      get { return _code; }
      set { SetProperty( ref _code, value, "Code" ); }
    }

    public int? ContentVersion
    {
      get { return _contentVersion; }
      set { SetProperty( ref _contentVersion, value, "ContentVersion" ); }
    }

    public string Description
    {
      get { return _description; }
      set { SetProperty( ref _description, value, "Description" ); }
    }

    public int ErrorCount
    {
      get { return _errorCount; }
      set { SetProperty( ref _errorCount, value, "ErrorCount" ); }
    }

    /// <summary>
    /// Alias of Name. It is not stored.
    /// </summary>
    [Ignore]
    public string FileName
    {
      get { return Name; }
    }

    public bool HasContent
    {
      get { return _hasContent; }
      set { SetProperty( ref _hasContent, value, "HasContent" ); }
    }

    /// <summary>
    /// Local primary key; it is nullable, and AsDownloadDocument reads it with .Value.
    /// </summary>
    [PrimaryKey]
    public int? Id
    {
      get { return _id; }
      set { SetProperty( ref _id, value, "Id" ); }
    }

    /// <summary>
    /// Marked [Ignore], so this value lives only in memory and is lost when the row is reloaded
    /// from the database.
    /// </summary>
    [Ignore]
    public int? TempFileId
    {
      get { return _tempFileId; }
      set { SetProperty( ref _tempFileId, value, "TempFileId" ); }
    }

    public int? MandatorySharedDocumentId
    {
      get { return _mandatorySharedDocumentId; }
      set { SetProperty( ref _mandatorySharedDocumentId, value, "MandatorySharedDocumentId" ); }
    }

    public int? ParentId
    {
      get { return _parentId; }
      set { SetProperty( ref _parentId, value, "ParentId" ); }
    }

    public bool PendingDeletion
    {
      get { return _pendingDeletion; }
      set { SetProperty( ref _pendingDeletion, value, "PendingDeletion" ); }
    }

    public long? ServerId
    {
      get { return _serverId; }
      set { SetProperty( ref _serverId, value, "ServerId" ); }
    }

    public long? ServerStandardDocumentId
    {
      get { return _serverStandardDocumentId; }
      set { SetProperty( ref _serverStandardDocumentId, value, "ServerStandardDocumentId" ); }
    }

    public long? ServerWorkOrderId
    {
      get { return _serverWorkOrderId; }
      set { SetProperty( ref _serverWorkOrderId, value, "ServerWorkOrderId" ); }
    }

    public long? Size
    {
      get { return _size; }
      set { SetProperty( ref _size, value, "Size" ); }
    }

    public long? StandardDocumentRecordFileId
    {
      get { return _standardDocumentRecordFileId; }
      set { SetProperty( ref _standardDocumentRecordFileId, value, "StandardDocumentRecordFileId" ); }
    }

    public int? UserProfileConnectionId
    {
      get { return _userProfileConnectionId; }
      set { SetProperty( ref _userProfileConnectionId, value, "UserProfileConnectionId" ); }
    }

    public DocumentWaiverOption WaiverResult
    {
      get { return _waiverResult; }
      set { SetProperty( ref _waiverResult, value, "WaiverResult" ); }
    }

    public string ServerTemporaryDocumentId
    {
      get { return _serverTemporaryDocumentId; }
      set { SetProperty( ref _serverTemporaryDocumentId, value, "ServerTemporaryDocumentId" ); }
    }
  }

  public static class WorkOrderDocumentExtensions
  {
    /// <summary>
    /// Builds the download request for a document. Document links are addressed by their
    /// standard-document record. All others are addressed by the work order they belong to on the
    /// server.
    /// </summary>
    public static DownloadDocumentRequest AsDownloadDocument( this WorkOrderDocument document )
    {
      long fileId;
      long recordId;

      // For a document link, the file id prefers StandardDocumentRecordFileId and falls back to
      // ServerId. The record is the standard-document id. Example: StandardDocumentRecordFileId
      // 42, ServerId 7 and ServerStandardDocumentId 9 give FileId 42, RecordId 9. If both file ids
      // are null, or ServerStandardDocumentId is null, .Value throws InvalidOperationException.
      if ( document.Classification == DocumentClassification.DocumentLink )
      {
        fileId = document.StandardDocumentRecordFileId ?? document.ServerId.Value;
        recordId = document.ServerStandardDocumentId.Value;
      }
      else
      {
        // Both server ids are checked before .Value is read, because the file id and the record id
        // both come from them.
        VelnoVel.Core.Check.ArgumentNotNull( document.ServerId );
        VelnoVel.Core.Check.ArgumentNotNull( document.ServerWorkOrderId );
        fileId = document.ServerId.Value;
        recordId = document.ServerWorkOrderId.Value;
      }

      // FileName falls back to Code when Name is null. OfflineStoreId reads Id.Value, so the
      // document must already have a local Id.
      return new DownloadDocumentRequest()
      {
        UserProfileConnectionId = document.UserProfileConnectionId,
        FileId = fileId,
        RecordId = recordId,
        Classification = document.Classification,
        FileName = document.FileName ?? document.Code,
        OfflineStoreId = document.Id.Value
      };
    }
  }
}
