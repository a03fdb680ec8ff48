/*
 * Tests for Notification. The first checks that only error items make a notification invalid, and
 * that ToString joins messages, optionally filtered by severity. The second sends a notification
 * through its HTTP container's JSON form and checks that message and severity come back in the
 * same order.
 */
using System.Linq;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using Xunit;

namespace Core.Tests
{
    public class NotificationTests
    {
        [Fact]
        public void OnlyErrorsMakeANotificationInvalid()
        {
            var notification = Notification.Success();
            notification.Add(new NotificationItem("Check the pump", SeverityType.Warning));
            notification.Add(new NotificationItem("Done", SeverityType.Information));
            Assert.True(notification.IsValid());
            Assert.Equal("Check the pump", notification.Warnings().Single().Message);

            // AddRange appends the items of a second notification made by Failure. The expected
            // text on the last line shows items keep insertion order and are joined with ", ".
            notification.AddRange(Notification.Failure("Save failed"));
            Assert.False(notification.IsValid());
            Assert.Equal("Save failed", notification.ToString(SeverityType.Error));
            Assert.Equal("Check the pump, Done, Save failed", notification.ToString());
        }

        [Fact]
        public void NotificationTravelsThroughItsContainer()
        {
            var notification = Notification.Failure("Save failed");
            notification.Add(new NotificationItem("Check the pump", SeverityType.Warning));

            var container = notification.BuildNotificationContainer();
            // Round trip: the container is serialized, deserialized back with Newtonsoft.Json,
            // then Extract rebuilds a notification from it.
            var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<HttpNotificationContainer>(container.Serialize()).Extract();

            // Items are compared as (Message, Severity) tuples rather than as item objects, so
            // only those two fields and their order must survive the trip.
            Assert.Equal(notification.Select(i => (i.Message, i.Severity)), copy.Select(i => (i.Message, i.Severity)));
        }
    }
}
