// Stand-in for the SyneDex server: start-up (127.0.0.1 only, port from --port) and the endpoints the app's code calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyneDexServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// Options: --port N (default 5080; 0 picks a free port), --data FILE (default data.json beside the
        /// program), --state FILE (read at start when it exists, written after every change).
        /// </summary>
        public static async Task Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var port = int.Parse(builder.Configuration["port"] ?? "5080", CultureInfo.InvariantCulture);
            var store = new Store(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"), builder.Configuration["state"]);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));

            var app = builder.Build();
            new Api(app, store).Map();
            await app.StartAsync();
            Console.WriteLine("SyneDex server stand-in listening on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }
    }

    /// <summary>One request as a handler sees it: the caller, the body and the route values.</summary>
    public class Call
    {
        public HttpContext Http { get; set; }
        public User User { get; set; }
        public string Cnn { get; set; }
        public byte[] Body { get; set; }
        private JObject _json;

        public JObject Json => _json ??= Body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(Body));
        public long Id(string name) => long.Parse((string)Http.Request.RouteValues[name], CultureInfo.InvariantCulture);
        public string Route(string name) => (string)Http.Request.RouteValues[name];
        public string Header(string name) => Http.Request.Headers.TryGetValue(name, out var value) ? value.ToString() : null;
    }

    public class NotFound : Exception
    {
        public NotFound(string message) : base(message) { }
    }

    public class Api
    {
        private static readonly Dictionary<string, int?> WorkActions = new Dictionary<string, int?>
        {
            // Mobile status each action leaves the work order in (null: unchanged).
            ["Read"] = null, ["Start"] = 20, ["Pause"] = 30, ["Resume"] = 20, ["Stop"] = 40, ["Submit"] = 50, ["SignOff"] = 50
        };

        private readonly WebApplication _app;
        private readonly Store _store;
        private State S => _store.State;

        public Api(WebApplication app, Store store)
        {
            _app = app;
            _store = store;
        }

        private string ConnectionName => (string)S.Connection["Name"];

        /// <summary>
        /// Maps a handler; the body is read first, then the handler runs under the store's lock, and a
        /// successful change is saved. Handlers with auth need "Authorization: bearer &lt;access token&gt;".
        /// </summary>
        private void On(string method, string pattern, bool auth, Func<Call, IResult> handler)
        {
            _app.MapMethods(pattern, new[] { method }, async (HttpContext http) =>
            {
                var call = new Call { Http = http, Body = await Wire.ReadBytes(http.Request), Cnn = (string)http.Request.RouteValues["cnn"] };
                IResult result;
                lock (_store.Lock)
                {
                    try
                    {
                        if (call.Cnn != null && call.Cnn != ConnectionName)
                            throw new NotFound($"Connection '{call.Cnn}' does not exist.");
                        if (auth && (call.User = Authorize(http, call.Cnn)) == null)
                            result = Wire.Note(401, "Authorization has been denied for this request.").With("WWW-Authenticate", "Bearer");
                        else
                            result = handler(call);
                        if (method != "GET" && !(result is Reply { Status: >= 400 }))
                            _store.Save();
                    }
                    catch (NotFound e)
                    {
                        result = Wire.Note(404, e.Message);
                    }
                    catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidCastException || e is ArgumentException)
                    {
                        result = Wire.Note(400, e.Message);
                    }
                    catch (Exception e)
                    {
                        result = Wire.Note(500, e.Message);
                    }
                }
                await result.ExecuteAsync(http);
            });
        }

        private User Authorize(HttpContext http, string cnn)
        {
            var parts = http.Request.Headers.Authorization.ToString().Split(' ', 2);
            if (parts.Length != 2 || !parts[0].Equals("bearer", StringComparison.OrdinalIgnoreCase))
                return null;
            var session = S.Sessions.FirstOrDefault(s => s.AccessToken == parts[1]);
            if (session == null || session.Expires < DateTime.UtcNow || (cnn != null && session.Connection != cnn))
                return null;
            return S.Users.FirstOrDefault(u => u.UserName == session.UserName);
        }

        public void Map()
        {
            // ---- Fixed paths: ping, connection list, log-on, identity.
            On("GET", "api", false, call => call.Http.Request.Query.ContainsKey("ping")
                ? Wire.Note()
                : Wire.Collection(MediaTypes.EntityCollection, new[]
                {
                    Wire.Entity("ServerConnection", new JObject { ["Name"] = S.Connection["Name"], ["ProductVersion"] = S.Connection["ProductVersion"] },
                        new JArray(Wire.Link($"api/{ConnectionName}", "Connection", type: "Menu")))
                }));
            On("POST", "api/Identity/Authenticate", false, Authenticate);
            On("GET", "api/{cnn}/Identity", true, call => Wire.Entity(Wire.Entity("Identity", call.User.Identity)));

            // ---- Menus, read anonymously while the app walks the links from api/.
            On("GET", "api/{cnn}", false, call => Wire.Menu("Connection",
                new JArray(
                    Wire.Link($"api/{call.Cnn}/WPC", "WPC", type: "Menu"),
                    Wire.Link($"api/{call.Cnn}/ACCF", "ACCF", type: "Menu"),
                    Wire.Link($"api/{call.Cnn}/Settings", "Settings", type: "Menu"),
                    Wire.Link($"api/{call.Cnn}/Identity/AutoLoginToken", "IdentityAutoLoginToken")),
                new JArray(Wire.Link($"api/{call.Cnn}/Identity/AutoLoginToken", "IdentityAutoLoginToken", "POST", "CustomAction"))));
            On("GET", "api/{cnn}/WPC", false, call => Wire.Menu("WPC",
                new JArray(Wire.Link($"api/{call.Cnn}/WPC/ExpressFeedback", "ExpressFeedback", type: "Menu"))));
            On("GET", "api/{cnn}/ACCF", false, call => Wire.Menu("ACCF",
                new JArray(Wire.Link($"api/{call.Cnn}/ACCF/Records/{{recordId}}/Files/{{fileId}}/Content", "GetContent"))));
            On("GET", "api/{cnn}/Settings", false, call => Wire.Menu("Settings",
                new JArray(Wire.Link($"api/{call.Cnn}/Settings/FileStore", "FileStoreSettings"))));
            On("GET", "api/{cnn}/WPC/ExpressFeedback", false, ExpressFeedbackMenu);

            // ---- Identity auto-login token, settings, system options, mobile profile.
            On("GET", "api/{cnn}/Identity/AutoLoginToken", true, call =>
            {
                var user = call.User;
                var status = user.AutoLoginToken == null ? "DoesNotExist" : user.AutoLoginTokenExpiryDate < DateTime.UtcNow ? "Expired" : "Valid";
                return new Reply(200, MediaTypes.Json, new JObject
                {
                    ["Token"] = user.AutoLoginToken, ["Status"] = status, ["AutoLoginTokenExpiryDate"] = user.AutoLoginTokenExpiryDate
                });
            });
            On("POST", "api/{cnn}/Identity/AutoLoginToken", true, call =>
            {
                call.User.AutoLoginToken = Guid.NewGuid().ToString("N");
                call.User.AutoLoginTokenExpiryDate = DateTime.UtcNow.AddMinutes(10);
                return Wire.Note();
            });
            On("GET", "api/{cnn}/Settings/FileStore", true, call => Wire.Entity(Wire.Entity("FileStoreSettings", S.FileStoreSettings,
                new JArray(Wire.Link($"api/{call.Cnn}/Settings/FileStore/FileTypes", "FileStoreSupportedFileTypes")))));
            On("GET", "api/{cnn}/Settings/FileStore/FileTypes", true, call =>
                Wire.Collection(MediaTypes.EntityCollection, S.FileTypes.Select(t => Wire.Entity("FileStoreSupportedFileType", t))));
            On("GET", "api/{cnn}/EF/SystemOptions", true, call =>
                Wire.Entity(Wire.Entity("SystemOption", _store.Records("SystemOption").FirstOrDefault() ?? throw new NotFound("No system options."))));
            On("GET", "api/{cnn}/EF/MobileProfile", true, call =>
            {
                var profile = Wire.Entity("MobileProfile", _store.Records("MobileProfile").FirstOrDefault() ?? new JObject());
                profile["MobileUIElements"] = S.MobileProfile?["MobileUIElements"] ?? new JArray();
                profile["MobileUIOptions"] = S.MobileProfile?["MobileUIOptions"] ?? new JArray();
                return new Reply(200, MediaTypes.MobileProfile, profile);
            });

            // ---- Reads: one work order, component info, OData look-ups, file content.
            On("GET", "api/{cnn}/EF/WorkOrders/{id}", true, call =>
            {
                var workOrder = MyWorkOrder(call, "id");
                var item = new JObject { ["Id"] = workOrder["Id"], ["Version"] = workOrder["Version"] };
                item.Merge(Wire.Properties(workOrder));
                return new Reply(200, MediaTypes.Json, item);
            });
            On("GET", "api/{cnn}/EF/AssetComponents/{id}", true, call =>
            {
                var component = _store.FindLookup("ComponentId", call.Id("id")) ?? throw new NotFound("Asset component not found.");
                return new Reply(200, MediaTypes.Json, new JObject
                {
                    ["id"] = component["Id"], ["compCode"] = component["Code"], ["compDescr"] = component["Description"],
                    ["assetPath"] = component["AssetPath"], ["compPath"] = component["ComponentPath"], ["version"] = component["Version"] ?? 1
                });
            });
            On("GET", "api/{cnn}/EF/Lookups/{rel}", true, Lookup);
            On("GET", "api/{cnn}/EF/WorkOrders/{workOrderId}/Lookups/{rel}", true, call =>
                _store.Find("WorkOrder", call.Id("workOrderId")) == null ? throw new NotFound("Work order not found.") : Lookup(call));
            On("GET", "api/{cnn}/EF/WorkOrders/{recordId}/Files/{fileId}/Content", true, FileContent);
            On("GET", "api/{cnn}/ACCF/Records/{recordId}/Files/{fileId}/Content", true, FileContent);

            // ---- Sync profiles and batches.
            On("POST", "api/{cnn}/EF/SyncProfiles", true, call =>
            {
                var profile = new SyncProfile { Id = Guid.NewGuid().ToString("N"), UserName = call.User.UserName };
                S.SyncProfiles.Add(profile);
                return Wire.Created(profile.Id);
            });
            On("GET", "api/{cnn}/EF/SyncProfiles/{syncProfileId}/Changes/{limit}", true, call =>
            {
                var profile = Profile(call);
                var changes = _store.PendingChanges(profile, call.User, (int)call.Id("limit"));
                var upTo = changes.Count > 0 ? changes[^1].Seq : profile.Confirmed;
                return new Reply(200, MediaTypes.SyncEntityBatch, new JObject
                {
                    ["count"] = changes.Count,
                    ["changes"] = new JArray(changes.Select(c => c.Change)),
                    ["actions"] = new JArray(Wire.Link($"api/{call.Cnn}/EF/SyncProfiles/{profile.Id}/Batches/{upTo}", "DeleteSyncProfileBatch", "DELETE", "Persist"))
                });
            });
            On("DELETE", "api/{cnn}/EF/SyncProfiles/{syncProfileId}/Batches/{upTo}", true, call =>
            {
                var profile = Profile(call);
                profile.Confirmed = Math.Max(profile.Confirmed, call.Id("upTo"));
                return Wire.Note();
            });

            // ---- Uploads of the change log.
            foreach (var action in WorkActions)
                On("POST", $"api/{{cnn}}/EF/WorkOrders/{{id}}/{action.Key}", true, call =>
                {
                    var workOrder = MyWorkOrder(call, "id");
                    Log(call, action.Key, workOrder, null);
                    if (action.Key == "Read" && (int?)workOrder["MobileStatus"] == 5)
                        workOrder["MobileStatus"] = 10;
                    if (action.Value != null)
                        workOrder["MobileStatus"] = action.Value;
                    if (action.Key == "Start" && workOrder.Get("WorkStartedOn")?.Type is null or JTokenType.Null)
                        workOrder["WorkStartedOn"] = call.Json.Get("WorkStartedOn");
                    _store.Touch(workOrder);
                    return Wire.Note();
                });
            On("POST", "api/{cnn}/EF/WorkOrders/{workOrderId}/Tasks/{id}/Start", true, call =>
            {
                var workOrder = MyWorkOrder(call, "workOrderId");
                Log(call, "TaskStart", workOrder, Child("WorkOrderTask", call.Id("id"), workOrder));
                return Wire.Note();
            });
            On("PATCH", "api/{cnn}/EF/WorkOrders/{id}", true, call =>
            {
                var workOrder = MyWorkOrder(call, "id");
                var paths = Patch(workOrder, call.Json);
                Describe(workOrder, paths, "FailureTypeId", "FailureType", _store.Find("FailureType", (long?)workOrder["FailureTypeId"]));
                Describe(workOrder, paths, "FailureId", "Failure", _store.Find("Failure", (long?)workOrder["FailureId"]));
                Describe(workOrder, paths, "RootCauseId", "RootCause", _store.Find("RootCause", (long?)workOrder["RootCauseId"]));
                Describe(workOrder, paths, "RepairTypeId", "RepairType", _store.Find("RepairType", (long?)workOrder["RepairTypeId"]));
                Describe(workOrder, paths, "TypeOfWorkId", "TypeOfWork", _store.Find("TypeOfWork", (long?)workOrder["TypeOfWorkId"]));
                Describe(workOrder, paths, "FailedComponentId", "FailedComponent", _store.FindLookup("ComponentId", (long?)workOrder["FailedComponentId"]));
                _store.Touch(workOrder);
                return Wire.Note();
            });
            On("PATCH", "api/{cnn}/EF/WorkOrders/{workOrderId}/Tasks/{id}", true, call =>
            {
                var task = Child("WorkOrderTask", call.Id("id"), MyWorkOrder(call, "workOrderId"));
                Patch(task, call.Json);
                _store.Touch(task);
                return Wire.Note();
            });
            On("POST", "api/{cnn}/EF/WorkOrders/{workOrderId}/Labour", true, call =>
            {
                var workOrder = MyWorkOrder(call, "workOrderId");
                var labour = Copy(call.Json, "PerformedOn", "EstimatedDurationInMinutes", "NormalTimeInMinutes",
                    "Overtime1InMinutes", "Overtime2InMinutes", "Overtime3InMinutes", "StaffId");
                labour["WorkOrderId"] = workOrder["Id"];
                labour["ParentTaskId"] = _store.FirstTask((long)workOrder["Id"])?["Id"] ?? throw new ArgumentException("The work order has no task to book labour on.");
                labour["StaffId"] = (long?)labour["StaffId"] ?? (long?)call.User.Identity["StaffMemberId"];
                Staff(labour);
                return Wire.Created(_store.Insert("WorkTaskLabourItem", labour)["Id"]);
            });
            On("PUT", "api/{cnn}/EF/WorkOrders/{workOrderId}/Labour/{id}", true, call =>
            {
                var labour = Child("WorkTaskLabourItem", call.Id("id"), MyWorkOrder(call, "workOrderId"));
                labour.Merge(Copy(call.Json, "PerformedOn", "EstimatedDurationInMinutes", "NormalTimeInMinutes",
                    "Overtime1InMinutes", "Overtime2InMinutes", "Overtime3InMinutes", "StaffId"), new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge });
                Staff(labour);
                _store.Touch(labour);
                return Wire.Note();
            });
            On("POST", "api/{cnn}/EF/WorkOrders/{workOrderId}/Spares", true, InsertSpare);
            On("PATCH", "api/{cnn}/EF/WorkOrders/{workOrderId}/Tasks/{workTaskId}/Spares/{workTaskSpareId}", true, call =>
            {
                var spare = Child("WorkTaskSpare", call.Id("workTaskSpareId"), MyWorkOrder(call, "workOrderId"));
                Patch(spare, call.Json);
                _store.Touch(spare);
                return Wire.Note();
            });
            On("DELETE", "api/{cnn}/EF/WorkOrders/{workOrderId}/Tasks/{workTaskId}/Spares/{workTaskSpareId}", true, call =>
            {
                _store.Delete("WorkTaskSpare", Child("WorkTaskSpare", call.Id("workTaskSpareId"), MyWorkOrder(call, "workOrderId")));
                return Wire.Note();
            });
            On("POST", "api/{cnn}/EF/WorkOrders/{workOrderId}/Downtimes", true, call =>
            {
                var downtime = Copy(call.Json, "DownFrom", "DownTo", "DowntimeLossId", "Duration", "Notes");
                downtime["ParentWorkOrderId"] = MyWorkOrder(call, "workOrderId")["Id"];
                Downtime(downtime, new[] { "DowntimeLossId" });
                return Wire.Created(_store.Insert("WorkOrderDowntime", downtime)["Id"]);
            });
            On("PATCH", "api/{cnn}/EF/WorkOrders/{workOrderId}/Downtimes/{downtimeId}", true, call =>
            {
                var downtime = Child("WorkOrderDowntime", call.Id("downtimeId"), MyWorkOrder(call, "workOrderId"));
                Downtime(downtime, Patch(downtime, call.Json));
                _store.Touch(downtime);
                return Wire.Note();
            });
            On("DELETE", "api/{cnn}/EF/WorkOrders/{workOrderId}/Downtimes/{downtimeId}", true, call =>
            {
                _store.Delete("WorkOrderDowntime", Child("WorkOrderDowntime", call.Id("downtimeId"), MyWorkOrder(call, "workOrderId")));
                return Wire.Note();
            });

            // ---- Files: attachments, temporary uploads and new work orders.
            On("POST", "api/{cnn}/EF/WorkOrders/{recordId}/Files", true, call =>
            {
                var fileName = call.Header("FileName") ?? throw new ArgumentException("The FileName header is missing.");
                return Wire.Created(AddFile(MyWorkOrder(call, "recordId"), fileName, call.Body)["Id"]);
            });
            On("PUT", "api/{cnn}/EF/WorkOrders/{recordId}/Files/{fileId}/Content", true, call =>
            {
                var file = Child("WorkOrderFile", call.Id("fileId"), MyWorkOrder(call, "recordId"));
                _store.FileContent((long)file["Id"]).Content = call.Body;
                file["FileName"] = call.Header("FileName") ?? (string)file["FileName"];
                file["FileSize"] = call.Body.LongLength;
                file["ContentVersion"] = ((int?)file["ContentVersion"] ?? 0) + 1;
                _store.Touch(file);
                return Wire.Note();
            });
            On("PUT", "api/{cnn}/EF/WorkOrders/{recordId}/Files/{fileId}", true, call =>
            {
                var file = Child("WorkOrderFile", call.Id("fileId"), MyWorkOrder(call, "recordId"));
                file["FileName"] = (string)call.Json.Get("FileName") ?? throw new ArgumentException("FileName is required.");
                _store.Touch(file);
                return Wire.Note();
            });
            On("DELETE", "api/{cnn}/EF/WorkOrders/{recordId}/Files/{fileId}", true, call =>
            {
                var file = Child("WorkOrderFile", call.Id("fileId"), MyWorkOrder(call, "recordId"));
                _store.Delete("WorkOrderFile", file);
                S.Files.Remove(_store.FileContent((long)file["Id"]));
                return Wire.Note();
            });
            On("POST", "api/{cnn}/EF/TempFiles", true, call =>
            {
                var name = "tmp-" + Guid.NewGuid().ToString("N");
                S.TempFiles[name] = call.Body;
                return Wire.Created(name);
            });
            On("POST", "api/{cnn}/EF/WorkOrders", true, InsertWorkOrder);
        }

        private IResult Authenticate(Call call)
        {
            var form = QueryHelpers.ParseQuery(Encoding.UTF8.GetString(call.Body));
            foreach (var item in call.Http.Request.Query)
                form.TryAdd(item.Key, item.Value);
            string Value(string key) => form.TryGetValue(key, out var value) ? value.ToString() : null;
            IResult Refuse(string error, string description) =>
                new Reply(400, MediaTypes.Json, new JObject { ["error"] = error, ["error_description"] = description });

            var connection = call.Header("ConnectionName");
            if (connection != ConnectionName)
                return Refuse("invalid_request", $"The connection '{connection}' does not exist.");

            string userName;
            switch (Value("grant_type"))
            {
                case "password":
                    var user = S.Users.FirstOrDefault(u => string.Equals(u.UserName, Value("username"), StringComparison.OrdinalIgnoreCase));
                    if (user != null && user.Password == null)
                        user.Password = Value("password"); // awaiting activation: the first log-on sets the password
                    if (user == null || user.Password != Value("password"))
                        return Refuse("invalid_grant", "The user name or password is incorrect.");
                    userName = user.UserName;
                    break;
                case "refresh_token":
                    var old = S.Sessions.FirstOrDefault(s => s.RefreshToken != null && s.RefreshToken == Value("refresh_token") && s.Connection == connection);
                    if (old == null)
                        return Refuse("invalid_grant", "The refresh token is invalid or has expired.");
                    old.RefreshToken = null;
                    userName = old.UserName;
                    break;
                default:
                    return Refuse("unsupported_grant_type", "The grant type is not supported.");
            }

            var issued = DateTime.UtcNow;
            S.Sessions.RemoveAll(s => s.RefreshToken == null && s.Expires < issued);
            var session = new Session
            {
                AccessToken = Guid.NewGuid().ToString("N"), RefreshToken = Guid.NewGuid().ToString("N"),
                UserName = userName, Connection = connection, Expires = issued.AddSeconds(S.TokenLifetimeSeconds)
            };
            S.Sessions.Add(session);
            return new Reply(200, MediaTypes.Json, new JObject
            {
                ["access_token"] = session.AccessToken, ["token_type"] = "bearer", ["expires_in"] = S.TokenLifetimeSeconds,
                ["refresh_token"] = session.RefreshToken, ["userName"] = userName,
                [".issued"] = issued.ToString("R", CultureInfo.InvariantCulture), [".expires"] = session.Expires.ToString("R", CultureInfo.InvariantCulture)
            });
        }

        private IResult ExpressFeedbackMenu(Call call)
        {
            var ef = $"api/{call.Cnn}/EF";
            var links = new JArray(
                Wire.Link(ef + "/WorkOrders/{id}", "GetById"),
                Wire.Link(ef + "/AssetComponents/{id}", "AssetComponentId"),
                Wire.Link(ef + "/SystemOptions", "SystemOptions"),
                Wire.Link(ef + "/MobileProfile", "MobileProfile"),
                Wire.Link(ef + "/WorkOrders/{recordId}/Files/{fileId}/Content", "GetContent"),
                Wire.Link(ef + "/SyncProfiles/{syncProfileId}/Changes/{limit}", "GetSyncProfileChanges"));
            foreach (var rel in new[] { "AssetId", "ComponentId", "FailureTypeId", "FailureId", "RootCauseId", "RepairTypeId" })
                links.Add(Wire.Link($"{ef}/Lookups/{rel}", rel, type: "Lookup"));
            foreach (var rel in new[] { "WarehouseId", "SupplierId", "UnitOfMeasureId", "StockItemId", "CodedNonStockItemId" })
                links.Add(Wire.Link($"{ef}/WorkOrders/{{workOrderId}}/Lookups/{rel}", rel, type: "Lookup"));

            var actions = new JArray(
                Wire.Link(ef + "/SyncProfiles", "CreateSyncProfile", "POST", "CustomAction"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Tasks/{id}/Start", "WorkTaskStart", "POST", "CustomAction"),
                Wire.Link(ef + "/WorkOrders/{id}", "UpdateFeedback", "PATCH", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Tasks/{id}", "UpdateTaskFeedback", "PATCH", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Labour", "InsertLabourItemFeedback", "POST", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Labour/{id}", "UpdateLabourItemFeedback", "PUT", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Spares", "InsertSpareFeedback", "POST", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Tasks/{workTaskId}/Spares/{workTaskSpareId}", "UpdateSpareFeedback", "PATCH", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Tasks/{workTaskId}/Spares/{workTaskSpareId}", "DeleteSpare", "DELETE", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Downtimes", "InsertDowntimeFeedback", "POST", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Downtimes/{downtimeId}", "UpdateDowntimeFeedback", "PATCH", "Persist"),
                Wire.Link(ef + "/WorkOrders/{workOrderId}/Downtimes/{downtimeId}", "DeleteDowntime", "DELETE", "Persist"),
                Wire.Link(ef + "/WorkOrders/{recordId}/Files", "InsertFile", "POST", "Persist"),
                Wire.Link(ef + "/WorkOrders/{recordId}/Files/{fileId}/Content", "UpdateFile", "PUT", "Persist"),
                Wire.Link(ef + "/WorkOrders/{recordId}/Files/{fileId}", "RenameFile", "PUT", "Persist"),
                Wire.Link(ef + "/WorkOrders/{recordId}/Files/{fileId}", "DeleteFile", "DELETE", "Persist"),
                Wire.Link(ef + "/TempFiles", "TempFileUpload", "POST", "Persist"),
                Wire.Link(ef + "/WorkOrders", "InsertWorkOrder", "POST", "Persist"));
            foreach (var action in WorkActions.Keys)
                actions.Add(Wire.Link($"{ef}/WorkOrders/{{id}}/{action}", "Work" + action, "POST", "CustomAction"));
            return Wire.Menu("ExpressFeedback", links, actions);
        }

        private IResult Lookup(Call call)
        {
            var rel = call.Route("rel");
            if (!S.Lookups.TryGetValue(rel, out var records))
                throw new NotFound($"No look-up '{rel}'.");
            var query = call.Http.Request.Query;
            var filter = query.ContainsKey("$filter") ? new ODataFilter(query["$filter"].ToString()) : null;
            var skip = query.ContainsKey("$skip") ? int.Parse(query["$skip"].ToString(), CultureInfo.InvariantCulture) : 0;
            var top = query.ContainsKey("$top") ? int.Parse(query["$top"].ToString(), CultureInfo.InvariantCulture) : int.MaxValue;
            return Wire.Collection(MediaTypes.LookupCollection, records.Where(r => filter == null || filter.Matches(r)).Skip(skip).Take(top)
                .Select(r => new JObject { ["class"] = "LookupRecord", ["id"] = r["Id"], ["properties"] = r.DeepClone() }));
        }

        /// <summary>
        /// Content by file id; the id may also name a document link or shared document, whose file is then sent.
        /// The size travels in Content-Disposition, where the app reads it.
        /// </summary>
        private IResult FileContent(Call call)
        {
            var id = call.Id("fileId");
            var document = _store.Find("WorkOrderDocument", id) ?? _store.Find("WorkManagerDocument", id);
            var fileId = (long?)document?["FileId"] ?? id;
            var file = _store.FileContent(fileId) ?? throw new NotFound("The file does not exist.");
            var name = (string)(_store.Find("WorkOrderFile", fileId) ?? document ?? _store.Records("WorkManagerDocument")
                .Concat(_store.Records("WorkOrderDocument")).FirstOrDefault(d => (long?)d["FileId"] == fileId))?["FileName"] ?? $"{fileId}";
            var disposition = new ContentDispositionHeaderValue("attachment") { FileName = "\"" + name + "\"", Size = file.Content.LongLength };
            return new Reply(200, "application/octet-stream", file.Content).With("Content-Disposition", disposition.ToString());
        }

        private SyncProfile Profile(Call call) =>
            S.SyncProfiles.FirstOrDefault(p => p.Id == call.Route("syncProfileId") && p.UserName == call.User.UserName)
            ?? throw new NotFound("The sync profile does not exist.");

        private JObject MyWorkOrder(Call call, string routeName)
        {
            var workOrder = _store.Find("WorkOrder", call.Id(routeName));
            return _store.IsMine(call.User, workOrder) ? workOrder : throw new NotFound("The work order does not exist or is not allotted to you.");
        }

        private JObject Child(string type, long id, JObject workOrder)
        {
            var record = _store.Find(type, id);
            return record != null && (long?)record[Store.WorkOrderKey[type]] == (long)workOrder["Id"]
                ? record
                : throw new NotFound($"{type} {id} does not exist on work order {workOrder["Id"]}.");
        }

        private void Log(Call call, string action, JObject workOrder, JObject task) => S.Activity.Add(new JObject
        {
            ["On"] = DateTime.UtcNow, ["UserName"] = call.User.UserName, ["Action"] = action,
            ["WorkOrderId"] = workOrder["Id"], ["TaskId"] = task?["Id"], ["Body"] = call.Json
        });

        private static JObject Copy(JObject body, params string[] names)
        {
            var copy = new JObject();
            foreach (var name in names)
                copy[name] = body.Get(name)?.DeepClone() ?? JValue.CreateNull();
            return copy;
        }

        /// <summary>Applies a patch container ({"operations":[{"op":0|1|2,"path","value"}],"Version"}); returns the paths set.</summary>
        private static List<string> Patch(JObject record, JObject patch)
        {
            var paths = new List<string>();
            foreach (var operation in (patch.Get("operations") as JArray ?? new JArray()).OfType<JObject>())
            {
                var path = ((string)operation.Get("path"))?.Trim('/');
                if (string.IsNullOrEmpty(path) || path == "Id" || path == "Version" || path.StartsWith("_"))
                    throw new ArgumentException($"The path '{path}' cannot be patched.");
                var op = operation.Get("op");
                var remove = op?.Type == JTokenType.Integer ? (int)op == 2 : string.Equals((string)op, "Remove", StringComparison.OrdinalIgnoreCase);
                record[path] = remove ? JValue.CreateNull() : operation.Get("value")?.DeepClone() ?? JValue.CreateNull();
                paths.Add(path);
            }
            return paths;
        }

        /// <summary>Keeps the code and description beside an id that was changed.</summary>
        private static void Describe(JObject record, ICollection<string> changed, string idName, string prefix, JObject source)
        {
            if (!changed.Contains(idName))
                return;
            record[prefix + "Code"] = source?["Code"] ?? JValue.CreateNull();
            record[prefix + "Description"] = source?["Description"] ?? JValue.CreateNull();
        }

        private void Staff(JObject labour)
        {
            var staff = _store.Find("StaffMember", (long?)labour["StaffId"]);
            labour["StaffFirstName"] = staff?["FirstName"] ?? JValue.CreateNull();
            labour["StaffLastName"] = staff?["LastName"] ?? JValue.CreateNull();
        }

        private void Downtime(JObject downtime, ICollection<string> changed)
        {
            Describe(downtime, changed, "DowntimeLossId", "DowntimeLoss", _store.Find("TimeLossReason", (long?)downtime["DowntimeLossId"]));
            if (downtime["DownFrom"]?.Type == JTokenType.Date && downtime["DownTo"]?.Type == JTokenType.Date)
                downtime["Duration"] = (int)((DateTime)downtime["DownTo"] - (DateTime)downtime["DownFrom"]).TotalMinutes;
        }

        private IResult InsertSpare(Call call)
        {
            var workOrder = MyWorkOrder(call, "workOrderId");
            var body = call.Json;
            var spare = Copy(body, "ItemCode", "ItemDescription", "ItemType", "QuantityRequired", "ApprovedQuantityRequired",
                "NettQuantityUsed", "SupplierId", "UnitId", "UnitPriceInSourceCurrency");
            spare["WorkOrderId"] = workOrder["Id"];
            spare["ParentTaskId"] = _store.FirstTask((long)workOrder["Id"])?["Id"] ?? throw new ArgumentException("The work order has no task to book spares on.");
            spare["WarehouseId"] = body.Get("WarehouseItemWarehouseId");
            spare["WarehouseItemId"] = body.Get("WarehouseItemStockItemId");
            spare["RequiredOn"] = DateTime.UtcNow;
            var warehouse = _store.FindLookup("WarehouseId", (long?)spare["WarehouseId"]);
            spare["WarehouseCode"] = warehouse?["Code"];
            spare["WarehouseDescription"] = warehouse?["Description"];
            var item = _store.FindLookup((int?)spare["ItemType"] == 1 ? "CodedNonStockItemId" : "StockItemId", (long?)spare["WarehouseItemId"]);
            if (item != null)
            {
                spare["WarehouseItemStockItemCode"] = item["Code"];
                spare["WarehouseItemStockItemDescription"] = item["Description"];
                spare["ItemCode"] = (string)spare["ItemCode"] ?? (string)item["Code"];
                spare["ItemDescription"] = (string)spare["ItemDescription"] ?? (string)item["Description"];
                spare["UnitId"] = (long?)spare["UnitId"] ?? (long?)item["UnitId"];
            }
            var supplier = _store.FindLookup("SupplierId", (long?)spare["SupplierId"]);
            spare["SupplierCode"] = supplier?["Code"];
            spare["SupplierDescription"] = supplier?["Description"];
            spare["SourceCurrencyId"] = supplier?["CurrencyId"];
            spare["SourceCurrencyCode"] = supplier?["CurrencyCode"];
            var unit = _store.FindLookup("UnitOfMeasureId", (long?)spare["UnitId"]);
            spare["UnitCode"] = unit?["Code"];
            spare["UnitDescription"] = unit?["Description"];
            foreach (var property in spare.Properties().Where(p => p.Value == null || p.Value.Type == JTokenType.Null).ToList())
                property.Remove();
            return Wire.Created(_store.Insert("WorkTaskSpare", spare)["Id"]);
        }

        private JObject AddFile(JObject workOrder, string fileName, byte[] content)
        {
            var extension = Path.GetExtension(fileName);
            var type = S.FileTypes.FirstOrDefault(t => string.Equals((string)t["Extension"], extension, StringComparison.OrdinalIgnoreCase));
            var file = _store.Insert("WorkOrderFile", new JObject
            {
                ["RecordId"] = workOrder["Id"], ["FileName"] = fileName, ["FileSize"] = content.LongLength,
                ["FileType"] = type?["MimeType"] ?? "application/octet-stream", ["ContentVersion"] = 1
            });
            S.Files.Add(new StoredFile { Id = (long)file["Id"], Content = content });
            return file;
        }

        /// <summary>
        /// A new work order from the field: the asset comes from the asset look-up, the order gets one task
        /// (from the data file's NewWorkOrderTask) and the temporary uploads named in Files become its attachments.
        /// </summary>
        private IResult InsertWorkOrder(Call call)
        {
            var body = call.Json;
            var asset = _store.FindLookup("AssetId", (long?)body.Get("AssetId")) ?? throw new ArgumentException("The asset does not exist.");
            var files = (body.Get("Files") as JArray ?? new JArray()).OfType<JObject>().ToList();
            foreach (var temp in files.Select(f => (string)f.Get("TempFileName")))
                if (temp == null || !S.TempFiles.ContainsKey(temp))
                    throw new ArgumentException($"The temporary file '{temp}' does not exist.");

            var workOrder = (JObject)S.NewWorkOrder.DeepClone();
            workOrder["WorkRequired"] = body.Get("WorkRequired");
            workOrder["AssetId"] = asset["Id"];
            workOrder["AssetCode"] = asset["AssetCode"];
            workOrder["AssetDescription"] = asset["Description"];
            workOrder["AssetBarcode"] = asset["AssetBarCode"];
            workOrder["AssetSerialNumber"] = asset["AssetSerialNumber"];
            workOrder["TypeOfWorkId"] = body.Get("TypeOfWorkId");
            Describe(workOrder, new[] { "TypeOfWorkId" }, "TypeOfWorkId", "TypeOfWork", _store.Find("TypeOfWork", (long?)workOrder["TypeOfWorkId"]));
            var staffId = (bool?)body.Get("IsMine") == true ? (long?)call.User.Identity["StaffMemberId"] : (long?)body.Get("StaffId");
            var staff = _store.Find("StaffMember", staffId);
            workOrder["StaffId"] = staffId;
            workOrder["StaffCode"] = staff?["Code"];
            workOrder["StaffFirstName"] = staff?["FirstName"];
            workOrder["StaffLastName"] = staff?["LastName"];
            workOrder["ReceivedOn"] = DateTime.UtcNow;
            workOrder["MobileStatus"] = 5;
            _store.Insert("WorkOrder", workOrder);
            var id = (long)workOrder["Id"];
            workOrder["Code"] = string.IsNullOrWhiteSpace((string)body.Get("Code")) ? "WO" + id : (string)body.Get("Code");

            var task = (JObject)S.NewWorkOrderTask.DeepClone();
            task["ParentWorkOrderId"] = id;
            task["ParentCode"] = workOrder["Code"];
            _store.Insert("WorkOrderTask", task);

            var documents = new JArray();
            foreach (var file in files)
            {
                var temp = (string)file.Get("TempFileName");
                var attachment = AddFile(workOrder, (string)file.Get("FileName") ?? temp, S.TempFiles[temp]);
                S.TempFiles.Remove(temp);
                documents.Add(new JObject { ["ServerId"] = attachment["Id"], ["TemporaryFileName"] = temp });
            }

            var reply = Wire.Notifications();
            reply["WorkOrderId"] = id;
            reply["Documents"] = documents;
            return Wire.Created(id, reply);
        }
    }
}
