/*
 * Runs the client's server-call helpers against a LocalServer to check the request route and
 * session header, and how server errors come back as exceptions. It also checks that an unreadable
 * POST reply is not retried and that the call switches to a fallback URL after repeated 404
 * replies, with version comparison checked alongside.
 */
using System;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Api;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Exceptions;
using Xunit;

namespace RenveFen.Tests.Utilities
{
    /// <summary>
    /// Kept in the GlobalState collection since these calls use the shared user settings and
    /// current server URL.
    /// </summary>
    [Collection("GlobalState")]
    public class ServerCallTests
    {
        // Job 8 (check for updates): POST Global/GetLatestVersionInfo under the server's api/ base,
        // with the session headers, then compare the server's version with the client's.
        [Fact]
        public void CheckForUpdatesPostsToTheApiRouteAndComparesVersions()
        {
            string instanceHeader = null;
            using (var server = new LocalServer((request, body) =>
            {
                instanceHeader = request.Headers["X-RenveFen-InstanceID"];
                return Tuple.Create(200, "{\"VersionNumber\":\"2.1.0.0\"}");
            }))
            {
                var token = new InstanceToken { InstanceID = Guid.NewGuid(), SessionID = "s", MachineName = "m" };
                var ok = 0;
                // The counter handed to the call must reach 1 for a single successful request.
                var info = ConnectionUtils.ServerPostCall<UpdateInfo>("Global/GetLatestVersionInfo", string.Empty, token, null, () => ok++, null, null, server.Url);

                // An empty string body is sent as the JSON string "", and the route gains the api/
                // prefix.
                Assert.Equal("POST /api/Global/GetLatestVersionInfo \"\"", Assert.Single(server.Requests));
                Assert.Equal(token.InstanceID.ToString(), instanceHeader);
                Assert.Equal(1, ok);
                Assert.Equal(1, MiscUtils.IsNewerVersion(info.VersionNumber, "2.0.9.9"));
            }
            Assert.Equal(-1, MiscUtils.IsNewerVersion("2.0.9.9", "2.1.0.0"));
            Assert.Equal(-1, MiscUtils.IsNewerVersion("2.1.0.0", "2.1.0.1"));
            Assert.Equal(0, MiscUtils.IsNewerVersion("2.1", "2.1.0.0"));
            Assert.Equal(1, MiscUtils.IsNewerVersion("2.1", ""));
        }

        // Any job: an exception the server sends back is raised again on the client with its
        // type and message; a body that is not a serialised exception becomes UnknownRequestException.
        [Fact]
        public void ServerErrorsAreRaisedOnTheClient()
        {
            // The exception is serialised with the shared API settings so the client can rebuild
            // it with its type.
            var error = JsonConvert.SerializeObject(new ValidationException("Only one group may be marked as used for CbC reporting."), RenveFenApi.GetSharedStandardApiSerializerSettings());
            // AddGroup gets the serialised exception; any other path gets the plain text oops,
            // both with status 500.
            using (var server = new LocalServer((request, body) => request.Url.AbsolutePath.EndsWith("AddGroup") ? Tuple.Create(500, error) : Tuple.Create(500, "oops")))
            {
                var raised = Assert.Throws<ValidationException>(() => ConnectionUtils.ServerPostCall<object>("Group/AddGroup", new { Name = "g" }, InstanceToken.Empty, null, null, null, null, server.Url));
                Assert.Equal("Only one group may be marked as used for CbC reporting.", raised.Message);

                var unknown = Assert.Throws<UnknownRequestException>(() => ConnectionUtils.ServerGetCall<object>("Group/GetGroupXML", InstanceToken.Empty, null, null, null, null, server.Url));
                // The unknown-request exception keeps the raw status code and body.
                Assert.Equal(Tuple.Create(500, "oops"), Tuple.Create(unknown.StatusCode, unknown.ResponseContents));
            }
        }

        // A validation failure the server sends back keeps its messages on the client.
        [Fact]
        public void EntityValidationMessagesReachTheClient()
        {
            var error = JsonConvert.SerializeObject(new EntityValidationException(new[] { "Name is required.", "Code is too long." }), RenveFenApi.GetSharedStandardApiSerializerSettings());
            using (var server = new LocalServer((request, body) => Tuple.Create(500, error)))
            {
                var raised = Assert.Throws<EntityValidationException>(() => ConnectionUtils.ServerPostCall<object>("Group/AddGroup", new { Name = "g" }, InstanceToken.Empty, null, null, null, null, server.Url));
                // The whole message list survives, in order.
                Assert.Equal(new[] { "Name is required.", "Code is too long." }, raised.ValidationMessages);
            }
        }

        // A POST whose reply cannot be read is not sent to the server again.
        [Fact]
        public void UnreadableReplyIsNotPostedAgain()
        {
            // An array where the version is expected makes the reply unreadable.
            using (var server = new LocalServer((request, body) => Tuple.Create(200, "{\"VersionNumber\":[1]}")))
            {
                Assert.ThrowsAny<Exception>(() => ConnectionUtils.ServerPostCall<UpdateInfo>("Global/GetLatestVersionInfo", string.Empty, InstanceToken.Empty, null, null, null, null, server.Url));
                // One recorded request shows the POST was not retried.
                Assert.Single(server.Requests);
            }
        }

        // A server that answers 404 counts as unreachable: after five tries the call moves to the
        // connection's fallback URL and carries on there.
        [Fact]
        public void UnreachableServerSwitchesToTheFallbackUrl()
        {
            // Every path outside /fallback/, including the main connection's, gets 404.
            using (var server = new LocalServer((request, body) => request.Url.AbsolutePath.StartsWith("/fallback/")
                ? Tuple.Create(200, "{\"VersionNumber\":\"3.0\"}")
                : Tuple.Create(404, "")))
            {
                var manager = RenveFenUserSettingsManager.Instance;
                // Reloading the settings before and after keeps the added connection out of other
                // tests.
                manager.LoadSettings(true);
                try
                {
                    manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url + "main/", FallbackUrl = server.Url + "fallback/" });
                    var notFound = 0;
                    // No URL is passed, so the call starts from the configured connection; the
                    // last callback counts each 404.
                    var info = ConnectionUtils.ServerGetCall<UpdateInfo>("Global/GetLatestVersionInfo", InstanceToken.Empty, null, null, null, () => notFound++);

                    Assert.Equal("3.0", info.VersionNumber);
                    Assert.Equal(5, notFound);
                    // The fallback stays the current server URL after the call.
                    Assert.Equal(server.Url + "fallback/", ConnectionUtils.CurrentServerUrl);
                }
                finally
                {
                    manager.LoadSettings(true);
                }
            }
        }
    }
}
