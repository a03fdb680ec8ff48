/*
 * Parses hypermedia JSON (a class, properties, links, actions and nested items) and finds
 * references in it with filters that match on rel, method or item properties. Root is the shared
 * sample document. The last test serves Root and a connection resource from a local HTTP server,
 * and the explorer discovers the API root, follows the Test connection link and returns the
 * resource found there.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RestSharp.Portable.HttpClient;
using VelnoVel.Core.Net.Http.Hypermedia;
using Xunit;

namespace Core.Tests
{
    public class HypermediaTests
    {
        /// <summary>
        /// One GET link with rel "Main", one DELETE action, and two Connection items, each with a
        /// GET link whose rel is "Connection".
        /// </summary>
        private const string Root = @"{
            ""class"": ""Root"",
            ""properties"": { ""Version"": ""5.13"", ""Count"": 2 },
            ""links"": [ { ""href"": ""api/menu"", ""rel"": ""Main"", ""method"": ""GET"", ""type"": ""Menu"" } ],
            ""actions"": [ { ""href"": ""api/batches"", ""rel"": ""DeleteSyncProfileBatch"", ""method"": ""DELETE"" } ],
            ""items"": [
                { ""class"": ""Connection"", ""properties"": { ""Name"": ""Main"" },
                  ""links"": [ { ""href"": ""api/connections/main"", ""rel"": ""Connection"", ""method"": ""GET"" } ] },
                { ""class"": ""Connection"", ""properties"": { ""Name"": ""Test"" },
                  ""links"": [ { ""href"": ""api/connections/test"", ""rel"": ""Connection"", ""method"": ""GET"" } ] }
            ]
        }";

        [Fact]
        public void ParserReadsClassPropertiesLinksActionsAndItems()
        {
            var resource = new HypermediaResourceParser().ParseResource(Root);

            Assert.Equal("Root", resource.Class);
            Assert.Equal("5.13", resource.Properties["Version"]);
            // Whole numbers come back as long, while strings stay strings: "5.13" is not parsed as
            // a number.
            Assert.Equal(2L, resource.Properties["Count"]);
            Assert.Equal("api/batches", resource.Actions.Rel("DeleteSyncProfileBatch").Href);
            Assert.Equal(HttpMethod.Delete, resource.Actions[0].ToHttpMethod());
            Assert.Equal("Test", resource.Items[1].Properties["Name"]);
        }

        [Fact]
        public void ParserRejectsScalarCollections()
        {
            // Links must be an array; a plain string there throws FormatException.
            Assert.Throws<FormatException>(() => new HypermediaResourceParser().ParseResource(@"{ ""links"": ""api/"" }"));
        }

        [Fact]
        public void FiltersFindLinksOnTheResourceOrItsItems()
        {
            var resource = new HypermediaResourceParser().ParseResource(Root);

            Assert.Equal("api/menu", new MenuLinkFilter("Main").FindResourceReference(resource).Href);
            // The Main link is a GET, so a POST filter finds nothing and returns null.
            Assert.Null(new LinkFilter("Main", HttpMethod.Post).FindResourceReference(resource));
            // The search reaches into the items; the first item, Main, supplies its Connection
            // link before Test does.
            Assert.Equal("api/connections/main", new LinkFilter("Connection", HttpMethod.Get).FindResourceReference(resource).Href);
            // Picks the Connection item whose Name property matches.
            Assert.Equal("api/connections/test", new ConnectionResourceFilter("Test").FindResourceReference(resource).Href);
            Assert.Null(new ConnectionResourceFilter("Other").FindResourceReference(resource));
            Assert.Equal("api/batches", new ActionFilter("DeleteSyncProfileBatch", HttpMethod.Delete).FindResourceReference(resource).Href);
        }

        [Fact]
        public async Task ExplorerWalksTheApiOverHttp()
        {
            // Port 0 makes the system pick a free port; the listener is then stopped so the HTTP
            // listener can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // The task is discarded; disposing the server at the end of the test stops the loop.
            _ = Task.Run(async () =>
            {
                // Answers until the listener is stopped when the test ends.
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    var path = context.Request.Url.AbsolutePath;
                    var accept = context.Request.Headers["Accept"] ?? "";
                    // The body depends on the Accept header and the path: without the entity media
                    // type every answer is "{}", so the test passes only when the explorer asks
                    // for that type. The root is served at /app/api/ and the Test connection at
                    // its href under /app/.
                    var body = !accept.Contains("application/vnd.fendezo.entity+json") ? "{}"
                        : path == "/app/api/" ? Root
                        : path == "/app/api/connections/test" ? @"{ ""class"": ""TestConnection"" }" : "{}";
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/vnd.fendezo.entity+json";
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });

            // Discover reads the API root, Explore finds the reference the filter picks, and Go
            // fetches the resource it points to.
            var resource = await HypermediaResourceExplorer.Discover(new RestClient(new Uri($"http://127.0.0.1:{port}/app")))
                .Explore(new ConnectionResourceFilter("Test"))
                .Go();

            // This class is served only at the Test connection's path, so it shows the second
            // request reached that path.
            Assert.Equal("TestConnection", resource.Class);
        }
    }
}
