/*
 * Opens the proxy settings dialog on a stored ProxyInformation and checks that its editors show
 * those settings. It then types new values, clicks OK and checks that the same object now holds
 * them. Controls are found by walking the dialog's whole control tree and looking them up by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Utilities;
using Xunit;

namespace RenveFen.Tests.Forms
{
    public class ProxyDialogTests
    {
        /// <summary>
        /// Yields every descendant depth-first, each control before its own children.
        /// </summary>
        private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        // The proxy settings dialog (Global/ProxyInfo, on the DevExpress stand-in's layout, check and text editors) opens
        // under Xvfb showing the stored settings, and OK writes what the user typed back into them.
        [Fact]
        public void ProxyDialogShowsAndSavesTheProxySettings()
        {
            var settings = new ProxyInformation { UseProxy = true, Address = "proxy.local:8080", UseAuthentication = false };
            using (var dialog = new ProxyInfo(settings))
            {
                dialog.Show();
                // Lets the shown dialog process its pending messages before its controls are read.
                Application.DoEvents();
                // Unnamed controls are skipped, and GroupBy with First keeps one control per name,
                // so repeated names cannot make ToDictionary throw.
                var controls = All(dialog).Where(c => !string.IsNullOrEmpty(c.Name)).GroupBy(c => c.Name).ToDictionary(g => g.Key, g => g.First());

                Assert.True(controls["teAddress"].Visible);
                Assert.Equal("proxy.local:8080", controls["teAddress"].Text);
                Assert.True(((CheckBox)controls["ceUseProxy"]).Checked);

                controls["teAddress"].Text = "other.local:3128";
                ((CheckBox)controls["ceUseAuth"]).Checked = true;
                controls["teUsername"].Text = "tax";
                ((Button)controls["btnOK"]).PerformClick();
                Application.DoEvents();
            }

            // Checked after the dialog is disposed, on the instance passed in, so OK must have
            // written into that object.
            Assert.Equal("other.local:3128", settings.Address);
            Assert.True(settings.UseAuthentication);
            Assert.Equal("tax", settings.Username);
        }
    }
}
