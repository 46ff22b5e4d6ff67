/*
 * Tests the client's sign-in and sign-out paths against a LocalServer that records each request's
 * text and answers with a fixed status and body. The sign-in test does its form work inside a
 * second application domain that uses the client's configuration file. Values pass into and out of
 * that domain through SetData and GetData, because DoCallBack only runs static methods that take
 * no parameters. The sign-out test sets private static fields of the client's Program by
 * reflection, invokes Utils.LogoutUser, and puts those fields and the settings back in its finally
 * block. Both tests belong to the GlobalState collection, so xUnit does not run them in parallel
 * with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Tests.Utilities;
using Xunit;

namespace RenveFen.Tests.Forms
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which matters here because they change
    /// Program's statics and the settings singleton.
    /// </summary>
    [Collection("GlobalState")]
    public class SignInTests
    {
        // Sign In on the Login dialog posts nothing while a field is empty; with both filled it posts
        // Access/AuthenticateUser with the user name and the password encrypted with the secret of the client's own
        // configuration (RenveFen.Client.exe.config), and signs in with the user the server answers. It runs in an
        // application domain set up as the client's, with that configuration file.
        [Fact]
        public void SignInPostsTheEncryptedPassword()
        {
            var bin = Path.GetDirectoryName(typeof(SignInTests).Assembly.Location);
            // The new domain has its own statics and reads the named configuration file, so the
            // encryption secret used to encrypt and later to decrypt comes from that file.
            var client = AppDomain.CreateDomain("client", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "RenveFen.Client.exe.config") });
            // The handler ignores the request and answers every call with status 200 and a user
            // whose ID is 7.
            var server = new LocalServer((request, body) => Tuple.Create(200, "{\"ID\":7,\"UserName\":\"ann\",\"Roles\":\"RenveFen User\",\"SessionID\":\"s1\"}"));
            try
            {
                // The URL travels as domain data because the SignIn callback can take no
                // arguments.
                client.SetData("url", server.Url);
                client.DoCallBack(SignIn);

                // An empty string means the timer in SignIn found no extra form open during either
                // click.
                Assert.Equal("", client.GetData("messages"));
                // Exactly one request means the first click, made with the password still empty,
                // posted nothing.
                var request = Assert.Single(server.Requests);
                Assert.StartsWith("POST /api/Access/AuthenticateUser ", request);
                // The recorded text holds the request line before the JSON body, so parsing starts
                // at the first brace.
                var posted = JObject.Parse(request.Substring(request.IndexOf('{')));
                Assert.Equal("ann", (string)posted["UserName"]);
                Assert.NotEqual("s3cret", (string)posted["Password"]);
                // The password is decrypted in the client domain, where Encryption reads the same
                // configuration that was used to encrypt it.
                client.SetData("password", (string)posted["Password"]);
                client.DoCallBack(Decrypt);
                Assert.Equal("s3cret", client.GetData("plain"));
                Assert.Equal(DialogResult.OK, client.GetData("result"));
            }
            finally
            {
                // This runs even when an assertion fails, so the listener is released and the
                // domain's statics are dropped.
                server.Dispose();
                AppDomain.Unload(client);
            }
        }

        // Sign out (Utils.LogoutUser) when the server refuses Access/LogoutUser with a message the client takes as a
        // logout already done: the client's own session is cleared as after an accepted logout.
        [Fact]
        public void SignOutTheServerRefusesAsNotAuthorisedClearsTheSession()
        {
            const BindingFlags any = BindingFlags.Static | BindingFlags.NonPublic;
            var program = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program");
            var error = Newtonsoft.Json.JsonConvert.SerializeObject(new Exception("You are not authorised to perform this action"), RenveFen.Utilities.Api.RenveFenApi.GetSharedStandardApiSerializerSettings());
            var server = new LocalServer((request, body) => Tuple.Create(500, error));
            var settings = RenveFenUserSettingsManager.Instance;
            settings.LoadSettings(true);
            settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
            var main = new MainForm();
            try
            {
                program.GetField("MainTCForm", any).SetValue(null, main);
                program.GetField("IsLoggedIn", any).SetValue(null, true);
                program.GetField("InstanceToken", any).SetValue(null, new InstanceToken { InstanceID = Guid.NewGuid(), CurrentUserID = 5, SessionID = "s1" });

                typeof(MainForm).Assembly.GetType("RenveFen.Client.Helpers.Utils").GetMethod("LogoutUser").Invoke(null, null);

                Assert.StartsWith("POST /api/Access/LogoutUser ", Assert.Single(server.Requests));
                Assert.False((bool)program.GetField("IsLoggedIn", any).GetValue(null));
                Assert.Equal(0, ((InstanceToken)program.GetField("InstanceToken", any).GetValue(null)).CurrentUserID);
            }
            finally
            {
                program.GetField("IsLoggedIn", any).SetValue(null, false);
                program.GetField("InstanceToken", any).SetValue(null, new InstanceToken());
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(settings, null);
                main.Dispose();
                server.Dispose();
                settings.LoadSettings(true);
            }
        }

        /// <summary>
        /// Runs inside the client domain and reads its inputs from that domain's data.
        /// </summary>
        private static void SignIn()
        {
            var domain = AppDomain.CurrentDomain;
            // The connection is added in this domain's own copy of the settings singleton, not in
            // the test host's copy.
            RenveFenUserSettingsManager.Instance.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = (string)domain.GetData("url") });
            using (var main = new MainForm())
            using (var login = new Login())
            {
                // MainTCForm is private and static, so reflection points it at this main window
                // before the Login form is used.
                typeof(MainForm).Assembly.GetType("RenveFen.Client.Program").GetField("MainTCForm", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, main);
                // A message shown (an error the sign-in reports) is noted and closed, so the test goes on to fail.
                var messages = new List<string>();
                // There is no Application.Run here, so this WinForms timer only ticks while
                // something pumps messages, such as the modal loop of a message box shown during a
                // click.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != main && f != login).ToList().ForEach(f => { messages.Add(f.Text); f.Close(); });
                timer.Start();
                // Returns a private field of the Login form by its name.
                Control Field(string name) => (Control)typeof(Login).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(login);
                // Calls the protected Control.OnClick on the Sign In button, which raises Click as
                // a user's click would without the form being shown.
                void SignInClick() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field("btnLogin"), new object[] { EventArgs.Empty });
                // The first click has only the user name filled in, and the test expects it to
                // post nothing.
                Field("txtUserName").Text = "ann";
                SignInClick();
                Field("txtPassword").Text = "s3cret";
                // The second click has both fields filled in and is the one expected to post.
                SignInClick();
                timer.Dispose();
                // Messages are joined into one string so they can cross back to the test's domain
                // as domain data.
                domain.SetData("messages", string.Join(", ", messages));
                domain.SetData("result", login.DialogResult);
            }
        }

        /// <summary>
        /// Runs inside the client domain, taking the posted password from domain data and leaving
        /// the plain text under "plain".
        /// </summary>
        private static void Decrypt()
        {
            var domain = AppDomain.CurrentDomain;
            domain.SetData("plain", RenveFen.Framework.Security.Encryption.Decrypt((string)domain.GetData("password")));
        }
    }
}
