using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Forms.Integration.DataSources;
using RenveFen.Client.UserControls;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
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

        // Comparing data imports: an import set as the importer stores it (DataTableHelpers.GetBytes) reads back.
        [Fact]
        public void ImportCompareReadsAStoredImportSet()
        {
            var definition = new IntegrationDefinition();
            definition.Columns.Add(new IntegrationColumn { Name = "Account", Type = IntegrationColumnType.Text, IsPartOfUniqueKey = true });
            var stored = new DataTable("Table");
            stored.Columns.Add("Account");
            stored.Rows.Add("4000");

            using (var screen = new ImportCompare(definition))
            {
                var table = screen.GetTable(new DataImportMapDefinition { DataTableBytes = stored.GetBytes() });

                Assert.Equal("4000", table.Rows.Cast<DataRow>().Single()["Account"]);
            }
        }
    }
}
