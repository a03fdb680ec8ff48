/*
 * Exercises the REST client extensions against an HTTP listener on a loopback port. Each test
 * instance opens its own listener, serves canned replies from the route table in a background
 * loop, and builds the client on the same address; Dispose closes both, which ends the loop.
 * Writes are checked for status handling and notification parsing. Reads are checked for lookup
 * and batch mapping, and for how a refusal surfaces: thrown for collection and batch reads,
 * returned as an invalid result for an entity read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RestSharp.Portable;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Plugins.Network.Http;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// Target of the lookup mapping: the item's id lands in Id, and the entries of its properties
    /// object fill the matching properties, e.g. id 3 with Code W1 and Description Main store.
    /// </summary>
    public class WarehouseDto
    {
        public long? Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class RestClientExtensionsTests : IDisposable
    {
        /// <summary>
        /// Notification body for the /secret route, whose single message the refusal tests expect
        /// back word for word.
        /// </summary>
        private const string Denied = "{\"Notifications\":[{\"Message\":\"Authorization has been denied.\",\"Severity\":\"Error\"}]}";

        /// <summary>"METHOD path" -> status, media type, body, ResourceId header.</summary>
        private static readonly Dictionary<string, (int Status, string Type, string Body, string ResourceId)> Routes = new()
        {
            ["POST /labour"] = (201, null, null, "55"),
            ["PUT /labour/1"] = (409, "application/vnd.fendezo.notification+json",
                "{\"Notifications\":[{\"Message\":\"Changed by someone else.\",\"Severity\":\"Error\"}]}", null),
            ["DELETE /labour/2"] = (404, null, null, null),
            ["GET /warehouses"] = (200, "application/vnd.fendezo.lookupcollection+json",
                "{\"items\":[{\"class\":\"Warehouse\",\"id\":3,\"properties\":{\"Code\":\"W1\",\"Description\":\"Main store\"}}]}", null),
            ["GET /changes"] = (200, "application/vnd.fendezo.syncentitybatch+json",
                "{\"count\":1,\"changes\":[{\"type\":\"WorkOrder\",\"id\":9,\"change\":\"U\",\"properties\":{\"Code\":\"WO9\"}}]}", null),
            ["GET /secret"] = (401, "application/vnd.fendezo.notification+json", Denied, null),
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly IRestClient _client;

        public RestClientExtensionsTests()
        {
            // Binding port 0 lets the OS pick a free loopback port, which is read back and
            // released so the HTTP listener and the client can both use that number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            // The serve loop runs unawaited for the life of the test instance and stops when
            // Dispose closes the listener.
            _ = Task.Run(ServeAsync);
            // The client targets the same address as the listener prefix, so every request reaches
            // the serve loop.
            _client = new WebApiFactory().CreateRestClient(new Uri($"http://127.0.0.1:{port}/"));
        }

        public void Dispose()
        {
            _client.Dispose();
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Closing the listener in Dispose makes the pending wait fail, and returning
                    // here ends the loop instead of leaving the task faulted.
                    return;
                }

                // Routes are keyed by method and path without the query, e.g. a PUT to /labour/1
                // looks up "PUT /labour/1". An unknown key answers 405, and because route then
                // holds the default tuple with a null header and body, nothing else is written.
                var found = Routes.TryGetValue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath, out var route);
                context.Response.StatusCode = found ? route.Status : 405;
                if (route.ResourceId != null)
                    context.Response.AddHeader("ResourceId", route.ResourceId);
                if (route.Body != null)
                {
                    // The media type is set only together with a body, so bodyless replies such as
                    // the 201 and the 404 carry no content type.
                    context.Response.ContentType = route.Type;
                    var bytes = Encoding.UTF8.GetBytes(route.Body);
                    await context.Response.OutputStream.WriteAsync(bytes);
                }
                // Closing the response sends it and frees the connection for the client's next
                // request.
                context.Response.Close();
            }
        }

        [Fact]
        public async Task WritesUseTheirMethodAndReportCreatedIdsAndServerNotifications()
        {
            // The requests say GET; each write sends its own method.
            var created = await _client.Post(new RestRequest("labour"));
            // A 201 with no body counts as valid, and the created id arrives only in the
            // ResourceId header.
            Assert.True(created.IsValid());
            Assert.Equal("55", created.Response.Headers.GetValues("ResourceId").Single());

            var conflict = await _client.Put(new RestRequest("labour/1"));
            Assert.False(conflict.IsValid());
            // The 409 body's notification message can be read both through the response data and
            // as the failure message.
            Assert.Equal("Changed by someone else.", conflict.Data.Extract().Single().Message);
            Assert.Equal("Changed by someone else.", conflict.GetFailureMessage());

            var missing = await _client.Delete(new RestRequest("labour/2"));
            Assert.False(missing.IsValid());
            // The 404 has no body, so the message checked here must be built from the status; the
            // assertion only requires that it mentions 404.
            Assert.Contains("404", missing.Data.Extract().Single().Message);
        }

        [Fact]
        public async Task ReadsLookupsAndBatchesAndThrowsTheServersRefusal()
        {
            var warehouse = Assert.Single(await _client.GetLookupCollection<WarehouseDto>(new RestRequest("warehouses")));
            Assert.Equal(3, warehouse.Id);
            Assert.Equal("W1", warehouse.Code);
            Assert.Equal("Main store", warehouse.Description);

            var warnings = new VelnoVel.Core.Notification();
            var batch = await _client.GetSyncBatch(new RestRequest("changes"), warnings);
            Assert.Equal(1, batch.BatchSize);
            // The batch's count of 1 becomes BatchSize, and a well-formed batch adds nothing to
            // the warnings.
            Assert.Empty(warnings);

            // For lookups and batches a 401 is thrown, carrying both the raw response and the
            // parsed notification.
            var refused = await Assert.ThrowsAsync<MxpRestResponseException>(() => _client.GetLookupCollection<WarehouseDto>(new RestRequest("secret")));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
            Assert.Equal("Authorization has been denied.", refused.Notification.ToString());
            await Assert.ThrowsAsync<MxpRestResponseException>(() => _client.GetSyncBatch(new RestRequest("secret"), warnings));

            // An entity read of the same refusal does not throw; it returns an invalid result
            // whose failure message is the server's.
            var entity = await _client.GetEntity(new RestRequest("secret"));
            Assert.False(entity.IsValid());
            Assert.Equal("Authorization has been denied.", entity.GetFailureMessage());
        }
    }
}
