using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Integration.DataSources;
using RenveFen.Client.UserControls;
using Xunit;

namespace RenveFen.Tests.Forms
{
    public class IntegrationScreenTests
    {
        private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        // The web service data source opens, its URL editor (a ParameterTextEdit, registered with the DevExpress
        // stand-in under its own editor name) holding the parameter repository item its designer sets up.
        [Fact]
        public void WebServiceDataSourceOpensWithItsParameterUrlEditor()
        {
            using (var screen = new WebServiceDataSource())
            {
                var url = All(screen).OfType<ParameterTextEdit>().Single();

                Assert.IsType<RepositoryItemParameterTextEdit>(url.Properties);
                Assert.True(url.Properties.AllowEmptyValue);
                Assert.False(url.Properties.MultiLine);
            }
        }
    }
}
