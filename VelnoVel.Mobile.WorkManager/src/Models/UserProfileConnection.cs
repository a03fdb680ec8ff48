/*
 * Entity describing one server connection of a user profile: server and sync addresses, login
 * credentials, auth token fields, the staff member and a work-order type of work. Every property
 * except LastLogon is backed by a private field and set through the base class SetProperty, while
 * LastLogon goes through SetDateTimeProperty. IsSelected and Password carry SQLite.Ignore, so the
 * sqlite-net mapper leaves them out of the table and they exist only in memory.
 */
using SyneDexCore = VelnoVel.Core;
using Mobile = VelnoVel.Mobile;

namespace VelnoVel.Mobile.WorkManager.Models {
  public class UserProfileConnection : Mobile.Core.Models.Entity {
    /// <summary>
    /// Registers UserProfileConnectionValidator with ValidationMap on every construction, as
    /// UserProfile does for its own validator.
    /// </summary>
    public UserProfileConnection() {
      SyneDexCore.Validations.ValidationMap.Add<Validators.UserProfileConnectionValidator>();
    }

    /// <summary>
    /// Backing fields for the properties below; assign through the properties so that SetProperty
    /// or SetDateTimeProperty runs, rather than writing these fields directly.
    /// </summary>
    private string _authAccessToken;
    private string _authExpires;
    private int _authExpiresIn;
    private string _authIssued;
    private string _authRefreshToken;
    private string _authTokenType;
    private string _connectionUrl;
    private string _diagnosticsIdentityKey;
    private string _hostApplicationName;
    private int? _id;
    private bool _isLoggedIn;
    private bool _isSelected;
    private System.DateTime? _lastLogon;
    private string _name;
    private string _passWord;
    private string _serverConnectionName;
    private string _serverUrl;
    private string _serverVersion;
    private string _staffMemberCode;
    private string _staffMemberDescription;
    private long? _staffMemberId;
    private string _syncProfileUrl;
    private string _userName;
    private int _userProfileId;
    private long? _workOrderTypeOfWorkId;
    private string _workOrderTypeOfWorkCode;
    private string _workOrderTypeOfWorkDescription;

    public string AuthAccessToken {
      get { return _authAccessToken; }
      set { this.SetProperty(ref _authAccessToken, value); }
    }

    /// <summary>
    /// Issue and expiry times are kept as strings while AuthExpiresIn is an int, and nothing in
    /// this class parses them or checks them against each other.
    /// </summary>
    public string AuthExpires {
      get { return _authExpires; }
      set { this.SetProperty(ref _authExpires, value); }
    }

    public int AuthExpiresIn {
      get { return _authExpiresIn; }
      set { this.SetProperty(ref _authExpiresIn, value); }
    }

    public string AuthIssued {
      get { return _authIssued; }
      set { this.SetProperty(ref _authIssued, value); }
    }

    public string AuthRefreshToken {
      get { return _authRefreshToken; }
      set { this.SetProperty(ref _authRefreshToken, value); }
    }

    public string AuthTokenType {
      get { return _authTokenType; }
      set { this.SetProperty(ref _authTokenType, value); }
    }

    public string ConnectionUrl {
      get { return _connectionUrl; }
      set { this.SetProperty(ref _connectionUrl, value); }
    }

    public string DiagnosticsIdentityKey {
      get { return _diagnosticsIdentityKey; }
      set { this.SetProperty(ref _diagnosticsIdentityKey, value); }
    }

    public string HostApplicationName {
      get { return _hostApplicationName; }
      set { this.SetProperty(ref _hostApplicationName, value); }
    }

    public int? Id {
      get { return _id; }
      set { this.SetProperty(ref _id, value); }
    }

    public bool IsLoggedIn {
      get { return _isLoggedIn; }
      set { this.SetProperty(ref _isLoggedIn, value); }
    }

    /// <summary>
    /// Ignored by the SQLite mapping, so a connection loaded from the table comes back with
    /// IsSelected false, the bool default.
    /// </summary>
    [SQLite.Ignore]
    public bool IsSelected {
      get { return _isSelected; }
      set { this.SetProperty(ref _isSelected, value); }
    }

    /// <summary>
    /// The only property set through SetDateTimeProperty rather than SetProperty, so any handling
    /// specific to DateTime values lives in that method.
    /// </summary>
    public System.DateTime? LastLogon {
      get { return _lastLogon; }
      set { this.SetDateTimeProperty(ref _lastLogon, value); }
    }

    public string Name {
      get { return _name; }
      set { this.SetProperty(ref _name, value); }
    }

    /// <summary>
    /// Ignored by the SQLite mapping as well, so after loading from the table Password is null
    /// until it is set again in memory.
    /// </summary>
    [SQLite.Ignore]
    public string Password {
      get { return _passWord; }
      set { this.SetProperty(ref _passWord, value); }
    }

    public string ServerConnectionName {
      get { return _serverConnectionName; }
      set { this.SetProperty(ref _serverConnectionName, value); }
    }

    public string ServerUrl {
      get { return _serverUrl; }
      set { this.SetProperty(ref _serverUrl, value); }
    }

    public string ServerVersion {
      get { return _serverVersion; }
      set { this.SetProperty(ref _serverVersion, value); }
    }

    public string StaffMemberCode {
      get { return _staffMemberCode; }
      set { this.SetProperty(ref _staffMemberCode, value); }
    }

    public string StaffMemberDescription {
      get { return _staffMemberDescription; }
      set { this.SetProperty(ref _staffMemberDescription, value); }
    }

    public long? StaffMemberId {
      get { return _staffMemberId; }
      set { this.SetProperty(ref _staffMemberId, value); }
    }

    public string SyncProfileUrl {
      get { return _syncProfileUrl; }
      set { this.SetProperty(ref _syncProfileUrl, value); }
    }

    public string UserName {
      get { return _userName; }
      set { this.SetProperty(ref _userName, value); }
    }

    /// <summary>
    /// Non-nullable, unlike Id, so an unset value reads as 0 rather than null.
    /// </summary>
    public int UserProfileId {
      get { return _userProfileId; }
      set { this.SetProperty(ref _userProfileId, value); }
    }

    /// <summary>
    /// This and the next two properties match the shape of a TypeOfWork's ServerId, Code and
    /// Description, and are stored as plain values rather than as a TypeOfWork reference.
    /// </summary>
    public long? WorkOrderTypeOfWorkId {
      get { return _workOrderTypeOfWorkId; }
      set { this.SetProperty(ref _workOrderTypeOfWorkId, value); }
    }

    public string WorkOrderTypeOfWorkCode {
      get { return _workOrderTypeOfWorkCode; }
      set { this.SetProperty(ref _workOrderTypeOfWorkCode, value); }
    }

    public string WorkOrderTypeOfWorkDescription {
      get { return _workOrderTypeOfWorkDescription; }
      set { this.SetProperty(ref _workOrderTypeOfWorkDescription, value); }
    }
  }
}
