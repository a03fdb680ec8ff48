// Stand-in for the SyneDex server: the state it keeps (users, sessions, records, files, sync profiles), loaded from its data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyneDexServerStandIn
{
    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public JObject Identity { get; set; }
        public string AutoLoginToken { get; set; }
        public DateTime? AutoLoginTokenExpiryDate { get; set; }
    }

    public class Session
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string UserName { get; set; }
        public string Connection { get; set; }
        public DateTime Expires { get; set; }
    }

    public class SyncProfile
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public long Confirmed { get; set; }
        /// <summary>The work orders this profile was sent; each gets its delete once it is gone or no longer the user's.</summary>
        public HashSet<long> Sent { get; set; } = new HashSet<long>();
    }

    public class StoredFile
    {
        public long Id { get; set; }
        public string Path { get; set; }
        public string Text { get; set; }
        public byte[] Content { get; set; }
    }

    public class Deleted
    {
        public string Type { get; set; }
        public long Id { get; set; }
        public long? WorkOrderId { get; set; }
        /// <summary>The sync profile this delete is for alone (a work order that left the user), or null for all.</summary>
        public string Profile { get; set; }
        public long Seq { get; set; }
        public DateTime ChangedOn { get; set; }
    }

    /// <summary>
    /// Everything the server knows. Records are flat JSON objects holding Id, Version and their
    /// properties; "_seq" and "_changedOn" mark when each last changed, which drives the sync batches.
    /// </summary>
    public class State
    {
        public JObject Connection { get; set; }
        public int TokenLifetimeSeconds { get; set; } = 3600;
        public List<User> Users { get; set; } = new List<User>();
        public JObject FileStoreSettings { get; set; }
        public List<JObject> FileTypes { get; set; } = new List<JObject>();
        public JObject MobileProfile { get; set; }
        public JObject NewWorkOrder { get; set; } = new JObject();
        public JObject NewWorkOrderTask { get; set; } = new JObject();
        public Dictionary<string, List<JObject>> Entities { get; set; } = new Dictionary<string, List<JObject>>();
        public Dictionary<string, List<JObject>> Lookups { get; set; } = new Dictionary<string, List<JObject>>();
        public List<StoredFile> Files { get; set; } = new List<StoredFile>();
        public Dictionary<string, byte[]> TempFiles { get; set; } = new Dictionary<string, byte[]>();
        public List<Deleted> Deletes { get; set; } = new List<Deleted>();
        public List<SyncProfile> SyncProfiles { get; set; } = new List<SyncProfile>();
        public List<Session> Sessions { get; set; } = new List<Session>();
        public List<JObject> Activity { get; set; } = new List<JObject>();
        public long LastSeq { get; set; }
        public long LastId { get; set; }
    }

    public class Store
    {
        /// <summary>Which property of a child record names its work order.</summary>
        public static readonly Dictionary<string, string> WorkOrderKey = new Dictionary<string, string>
        {
            ["WorkOrder"] = "Id",
            ["WorkOrderTask"] = "ParentWorkOrderId",
            ["WorkTaskLabourItem"] = "WorkOrderId",
            ["WorkTaskSpare"] = "WorkOrderId",
            ["WorkOrderDowntime"] = "ParentWorkOrderId",
            ["WorkOrderFile"] = "RecordId",
            ["WorkOrderDocument"] = "RecordId"
        };

        public readonly object Lock = new object();
        public State State { get; private set; }
        private readonly string _savePath;

        public Store(string dataPath, string savePath)
        {
            _savePath = savePath;
            var path = savePath != null && File.Exists(savePath) ? savePath : dataPath;
            State = JsonConvert.DeserializeObject<State>(File.ReadAllText(path));
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (var file in State.Files.Where(f => f.Content == null))
            {
                file.Content = file.Path != null ? File.ReadAllBytes(Path.Combine(folder, file.Path)) : System.Text.Encoding.UTF8.GetBytes(file.Text ?? "");
                file.Path = null;
                file.Text = null;
            }

            State.LastId = Math.Max(State.LastId, State.Entities.Values.SelectMany(x => x).Select(r => (long)r["Id"])
                .Concat(State.Files.Select(f => f.Id)).DefaultIfEmpty(0).Max());
            foreach (var record in State.Entities.Values.SelectMany(x => x).Where(r => r["_seq"] == null))
            {
                record["Version"] ??= 1;
                record["_seq"] = ++State.LastSeq;
                record["_changedOn"] = DateTime.UtcNow;
            }
        }

        public void Save()
        {
            if (_savePath == null)
                return;
            var temp = _savePath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(State, Formatting.Indented));
            File.Move(temp, _savePath, true);
        }

        public List<JObject> Records(string type)
        {
            if (!State.Entities.TryGetValue(type, out var list))
                State.Entities[type] = list = new List<JObject>();
            return list;
        }

        public JObject Find(string type, long? id) => id == null ? null : Records(type).FirstOrDefault(r => (long)r["Id"] == id);

        public JObject FindLookup(string rel, long? id) =>
            id == null || !State.Lookups.TryGetValue(rel, out var list) ? null : list.FirstOrDefault(r => (long?)r["Id"] == id);

        public long NewId() => ++State.LastId;

        /// <summary>Marks a record changed: a new version and a place at the end of the change sequence.</summary>
        public void Touch(JObject record, bool newVersion = true)
        {
            if (newVersion)
                record["Version"] = (int)record["Version"] + 1;
            record["_seq"] = ++State.LastSeq;
            record["_changedOn"] = DateTime.UtcNow;
        }

        public JObject Insert(string type, JObject record)
        {
            record["Id"] = NewId();
            record["Version"] = 1;
            Touch(record, false);
            Records(type).Add(record);
            return record;
        }

        public void Delete(string type, JObject record)
        {
            Records(type).Remove(record);
            State.Deletes.Add(new Deleted
            {
                Type = type, Id = (long)record["Id"], WorkOrderId = (long?)record[WorkOrderKey[type]],
                Seq = ++State.LastSeq, ChangedOn = DateTime.UtcNow
            });
        }

        public StoredFile FileContent(long id) => State.Files.FirstOrDefault(f => f.Id == id);

        /// <summary>A work order is the user's when it is allotted to the user's staff member.</summary>
        public bool IsMine(User user, JObject workOrder) =>
            workOrder != null && (long?)workOrder["StaffId"] == (long?)user.Identity["StaffMemberId"];

        /// <summary>The first task of a work order, to which labour and spares sent for the order are booked.</summary>
        public JObject FirstTask(long workOrderId) => Records("WorkOrderTask")
            .Where(t => (long?)t["ParentWorkOrderId"] == workOrderId)
            .OrderBy(t => (int?)t["SequenceNumber"] ?? 0).ThenBy(t => (long)t["Id"]).FirstOrDefault();

        /// <summary>
        /// The changes a sync profile has not confirmed yet, oldest first: records of the reference
        /// types, the user's work orders with everything that belongs to them, and a delete for each
        /// work order it was sent that is gone or no longer the user's.
        /// </summary>
        public List<(long Seq, JObject Change)> PendingChanges(SyncProfile profile, User user, int limit)
        {
            var mine = new HashSet<long>(Records("WorkOrder").Where(w => IsMine(user, w)).Select(w => (long)w["Id"]));
            foreach (var id in profile.Sent.Where(id => !mine.Contains(id)).ToList())
            {
                profile.Sent.Remove(id);
                State.Deletes.Add(new Deleted { Type = "WorkOrder", Id = id, WorkOrderId = id, Profile = profile.Id, Seq = ++State.LastSeq, ChangedOn = DateTime.UtcNow });
            }
            bool Visible(string type, long? workOrderId) => !WorkOrderKey.ContainsKey(type) || (workOrderId != null && mine.Contains(workOrderId.Value));

            var changes = new List<(long Seq, JObject Change)>();
            foreach (var (type, list) in State.Entities)
            {
                foreach (var record in list.Where(r => (long)r["_seq"] > profile.Confirmed))
                {
                    if (!Visible(type, (long?)record[WorkOrderKey.GetValueOrDefault(type, "Id")]))
                        continue;
                    changes.Add(((long)record["_seq"], new JObject
                    {
                        ["type"] = type,
                        ["id"] = record["Id"],
                        ["version"] = record["Version"],
                        ["change"] = (int)record["Version"] > 1 ? "U" : "I",
                        ["changedon"] = record["_changedOn"],
                        ["class"] = type,
                        ["properties"] = Wire.Properties(record)
                    }));
                }
            }

            foreach (var gone in State.Deletes.Where(d => d.Seq > profile.Confirmed && (d.Profile != null ? d.Profile == profile.Id : Visible(d.Type, d.WorkOrderId))))
                changes.Add((gone.Seq, new JObject { ["type"] = gone.Type, ["id"] = gone.Id, ["change"] = "D", ["changedon"] = gone.ChangedOn }));

            var batch = changes.OrderBy(c => c.Seq).Take(limit).ToList();
            profile.Sent.UnionWith(batch.Where(c => (string)c.Change["type"] == "WorkOrder" && (string)c.Change["change"] != "D").Select(c => (long)c.Change["id"]));
            return batch;
        }
    }
}
