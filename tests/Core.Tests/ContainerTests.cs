/*
 * Sends domain objects through the HTTP wire containers and checks what arrives: entity containers
 * and their extraction, dynamic records, strict and non-strict patches, sync batches split into
 * updates and deletes, enum entity values, parameter types and date shifting. RoundTrip serializes
 * a container to a string, encodes it as UTF-8 and deserializes it from a stream, so the
 * assertions see only what survives the wire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.CoreXp.Http.Shared.Formatting;
using Xunit;

namespace Core.Tests
{
    public enum Priority { Low, High }

    /// <summary>
    /// Because Job is an identity entity, its Id travels as the container's Id and not as a
    /// property.
    /// </summary>
    public class Job : IHttpIdentityEntity
    {
        public long? Id { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public Priority Priority { get; set; }
        public int? Hours { get; set; }
        public DateTime Due { get; set; }
    }

    public class ContainerTests
    {
        private static T RoundTrip<T>(T container) where T : IHttpWireContainer
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(container.Serialize())).Deserialize<T>();
        }

        [Fact]
        public void EntityTravelsThroughItsContainer()
        {
            var job = new Job { Id = 7, Version = 3, Name = "Pump", Priority = Priority.High, Hours = 5, Due = new DateTime(2024, 5, 1, 8, 30, 0) };

            var container = RoundTrip(job.BuildEntityContainer());
            // The container's Class is the entity type's name.
            Assert.Equal("Job", container.Class);
            Assert.Equal(7, container.Id);
            Assert.False(container.Properties.ContainsKey("Id"));

            var copy = container.Extract<Job>();
            // Comparing tuples checks every member in one assertion.
            Assert.Equal((job.Id, job.Version, job.Name, job.Priority, job.Hours, job.Due), (copy.Id, copy.Version, copy.Name, copy.Priority, copy.Hours, copy.Due));
        }

        [Fact]
        public void DynamicRecordContributesItsMembers()
        {
            // Code comes from the dictionary and Description from the indexer; both become
            // container properties. The record has no identity, so the container's Id is null.
            var record = new LookupRecord(new Dictionary<string, object> { ["Code"] = "A1" });
            record["Description"] = "Valve";
            var container = record.BuildEntityContainer();
            Assert.Equal(new[] { "A1", "Valve" }, new[] { container.Properties["Code"], container.Properties["Description"] });
            Assert.Null(container.Id);
        }

        [Fact]
        public void PatchAppliesOnlyKnownPathsWhenStrict()
        {
            var job = new Job { Name = "Pump", Hours = 2 };
            var patch = new HttpPatchContainer { Version = 4 }.NewReplaceOperation("Name", "Fan").NewReplaceOperation("Version", 99).NewAddOperation("Unknown", 1);
            // Strict mode fails because "Unknown" is not a Job member, and the job is left
            // untouched: Name is still "Pump".
            Assert.False(patch.Apply(job));
            Assert.Equal("Pump", job.Name);

            Assert.True(patch.Apply(job, strict: false));
            // Non-strict mode skips the unknown path. Version ends at 4, the patch's own Version,
            // and not the 99 from the replace operation.
            Assert.Equal(("Fan", 4), (job.Name, job.Version));

            // Removing a nullable member sets it to null.
            Assert.True(new HttpPatchContainer().NewRemoveOperation("Hours", null).Apply(job));
            Assert.Null(job.Hours);
        }

        [Fact]
        public void SyncBatchSeparatesUpdatesFromDeletesByEntityValue()
        {
            var changes = new[]
            {
                new HttpSyncEntity("Job", 1, HttpSyncEntityChangeType.Update, DateTime.UtcNow, new Job { Id = 1, Name = "Pump" }),
                new HttpSyncEntity("Job", 2, HttpSyncEntityChangeType.Delete, DateTime.UtcNow),
            };
            // Changes become batch change containers, then one batch container, which is
            // round-tripped and read back as a SyncBatch.
            var batch = new SyncBatch(RoundTrip(changes.BuildSyncEntityBatchChangeContainers().CreateHttpSyncEntityBatchContainer()));

            Assert.Equal(2, batch.BatchSize);
            // Change types travel as their entity characters: 'U' for Update and 'D' for Delete.
            Assert.Equal(new[] { 'U', 'D' }, batch.SyncChangesCollection.Select(c => c.ChangeType));
            Assert.Equal("Pump", batch.ExtractUpdates<Job>("Job").Single().Name);
            // The delete carries only its key, so only the id 2 comes back; the update brings its
            // whole Job.
            Assert.Equal(new long[] { 2 }, batch.ExtractDeletes("Job"));
        }

        [Fact]
        public void EnumMembersMapToAndFromTheirEntityValues()
        {
            Assert.Equal('D', HttpSyncEntityChangeType.Delete.GetEnumEntityValue<char>());
            Assert.Equal("<WORKMANAGER_API_KEY_ID>", ApiKeyType.WorkManager.GetEnumEntityValue<string>());
            // A member with no entity value yields null.
            Assert.Null(ApiKeyType.Unknown.GetEnumEntityValue<string>());
            Assert.Equal(HttpSyncEntityChangeType.Update, EnumExtensions.ToEnumFromEntityValue("U", typeof(HttpSyncEntityChangeType), StringComparison.Ordinal));
            Assert.Equal(ApiKeyType.ThirdParty, EnumExtensions.ToEnumFromEntityValue("", typeof(ApiKeyType), StringComparison.Ordinal));
            // The comparison is ordinal, so it is case-sensitive: "u" matches no member and
            // throws.
            Assert.Throws<ArgumentException>(() => EnumExtensions.ToEnumFromEntityValue("u", typeof(HttpSyncEntityChangeType), StringComparison.Ordinal));
        }

        [Fact]
        public void NullArgumentsCountAsObjectAmongTheParameterTypes()
        {
            // A null argument has no runtime type, so it is reported as object.
            Assert.Equal(new[] { typeof(string), typeof(object) }, new object[] { "Pump", null }.RetrieveTypesForParameters());
        }

        [Fact]
        public void OffsetsUnderAnHourShiftByTheirMinutes()
        {
            var due = new DateTime(2024, 5, 1, 8, 0, 0);
            // 0.5 hours is 30 minutes, so 8:00 becomes 8:30; ShiftDateInverse given -0.5 reaches
            // the same time, which means it negates the offset.
            Assert.Equal(due.AddMinutes(30), SystemTime.ShiftDate(due, 0.5));
            Assert.Equal(due.AddMinutes(30), SystemTime.ShiftDateInverse(due, -0.5));
        }
    }
}
