using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Forms.Integration.DataSources;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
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

        // A parameter editor bound to records clears when it moves from a record with a URL to one with none, rather
        // than showing and handing back the earlier record's URL.
        [Fact]
        public void ParameterEditorClearsOnARecordWithNoValue()
        {
            var records = new BindingSource { DataSource = new List<AdvancedHttpRequestSettings> { new AdvancedHttpRequestSettings("http://host/a"), new AdvancedHttpRequestSettings { Url = null } } };

            using (var screen = new WebServiceDataSource())
            {
                var url = All(screen).OfType<ParameterTextEdit>().Single();
                url.DataBindings.Add("EditValue", records, "Url");
                records.MoveNext();

                Assert.Equal("", url.CurrentValue.RawValue);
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

        // Comparing data imports: a row whose decimal column holds no number stays in the compared table, that cell empty.
        [Fact]
        public void ImportCompareKeepsARowWhoseAmountIsNoNumber()
        {
            var definition = new IntegrationDefinition();
            definition.Columns.Add(new IntegrationColumn { Name = "Account", Type = IntegrationColumnType.Text, IsPartOfUniqueKey = true });
            definition.Columns.Add(new IntegrationColumn { Name = "Amount", Type = IntegrationColumnType.Decimal });
            var stored = new DataTable("Table");
            stored.Columns.Add("Account");
            stored.Columns.Add("Amount");
            stored.Rows.Add("4000", "12");
            stored.Rows.Add("4100", "n/a");

            using (var screen = new ImportCompare(definition))
            {
                var table = screen.GetTable(new DataImportMapDefinition { DataTableBytes = stored.GetBytes() });

                Assert.Equal(new object[] { "4000", 12m, "4100", System.DBNull.Value }, table.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            }
        }

        // Comparing data imports of a definition with a tag column ahead of its data columns: the stored set holds only
        // the data columns, and its amount column, not the column after it, is read as the decimal one.
        [Fact]
        public void ImportCompareTypesTheAmountColumnBehindATagColumn()
        {
            var definition = new IntegrationDefinition();
            definition.Columns.Add(new IntegrationColumn { Name = "Tag", Type = IntegrationColumnType.Tag });
            definition.Columns.Add(new IntegrationColumn { Name = "Amount", Type = IntegrationColumnType.Decimal });
            definition.Columns.Add(new IntegrationColumn { Name = "Account", Type = IntegrationColumnType.Text, IsPartOfUniqueKey = true });
            var stored = new DataTable("Table");
            stored.Columns.Add("Amount");
            stored.Columns.Add("Account");
            stored.Rows.Add("12", "Sales");

            using (var screen = new ImportCompare(definition))
            {
                var table = screen.GetTable(new DataImportMapDefinition { DataTableBytes = stored.GetBytes() });

                Assert.Equal(new object[] { 12m, "Sales" }, table.Rows.Cast<DataRow>().Single().ItemArray);
            }
        }

        // The Common/Difference filter takes a row out of the compared table by the definition's key column, not by
        // column 0: with a repeated name in column 0, the row removed is the one with the grid row's account.
        [Fact]
        public void ImportCompareRemovesARowByItsKey()
        {
            var definition = new IntegrationDefinition();
            definition.Columns.Add(new IntegrationColumn { Name = "Name", Type = IntegrationColumnType.Text });
            definition.Columns.Add(new IntegrationColumn { Name = "Account", Type = IntegrationColumnType.Text, IsPartOfUniqueKey = true });
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Account");
            table.Rows.Add("Sales", "4000");
            table.Rows.Add("Sales", "4100");

            using (var screen = new ImportCompare(definition))
            using (var grid = new DataGridView { BindingContext = new BindingContext(), DataSource = table })
            {
                typeof(ImportCompare).GetMethod("RemoveRowFromTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, new object[] { grid.Rows[0], table });

                Assert.Equal("4100", table.Rows.Cast<DataRow>().Single()["Account"]);
            }
        }

        // Designing two formula columns with the group condition formula: each keeps its own comparison value, the
        // second one saved does not change the first.
        [Fact]
        public void GroupConditionColumnsKeepTheirOwnComparisonValue()
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var definition = new IntegrationDefinition();
            definition.Columns.Add(new IntegrationColumn { Name = "Account", Type = IntegrationColumnType.Text });
            definition.Columns.Add(new IntegrationColumn { Name = "Amount", Type = IntegrationColumnType.Decimal });
            IntegrationColumn Design(string name, decimal value)
            {
                using (var designer = new DataIntegrationColumnDesigner())
                {
                    T Field<T>(string field) => (T)typeof(DataIntegrationColumnDesigner).GetField(field, any).GetValue(designer);
                    typeof(DataIntegrationColumnDesigner).GetProperty("IntegrationDefinition", any).SetValue(designer, definition);
                    typeof(DataIntegrationColumnDesigner).GetMethod("DataIntegrationColumnDesigner_Load", any).Invoke(designer, new object[] { designer, System.EventArgs.Empty });
                    Field<Control>("txtColumnName").Text = name;
                    Field<DevExpress.XtraEditors.LookUpEdit>("lueColumnType").EditValue = IntegrationColumnType.Formula;
                    Field<DevExpress.XtraEditors.LookUpEdit>("lueSourceColumn").EditValue = definition.Columns[1];
                    Field<DevExpress.XtraEditors.ComboBoxEdit>("cbePreDefinedFormula").EditValue = PreDefinedFormula.GroupConditionFormula;
                    Field<DevExpress.XtraEditors.ComboBoxEdit>("cbeOperator").EditValue = PreDefinedFormulaComparisonOperators.LargerThan;
                    Field<DevExpress.XtraEditors.SpinEdit>("seOperatorValue").Value = value;
                    Field<DevExpress.XtraEditors.LookUpEdit>("lueGroupingColumn").EditValue = definition.Columns[0];
                    typeof(DataIntegrationColumnDesigner).GetMethod("BtnDone_Click", any).Invoke(designer, new object[] { null, System.EventArgs.Empty });
                    Assert.Equal(DialogResult.OK, designer.DialogResult);
                    return (IntegrationColumn)typeof(DataIntegrationColumnDesigner).GetProperty("CurrentColumn", any).GetValue(designer);
                }
            }

            var first = Design("Large", 100);
            Design("Larger", 500);

            Assert.Equal(100, first.Settings.GroupFormula.ComparisonValue);
        }

        // The data sheet designer of a sheet that is not a recon sheet: clicking a cell of the preview selects that
        // cell's column in the column list.
        [Fact]
        public void DataSheetDesignerSelectsTheClickedColumn()
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var definition = new IntegrationDefinition();
            definition.Columns.Add(new IntegrationColumn { Name = "Account", Type = IntegrationColumnType.Text });
            definition.Columns.Add(new IntegrationColumn { Name = "Amount", Type = IntegrationColumnType.Text });

            using (var designer = new DataSheetDesigner(definition))
            {
                T Field<T>(string name) => (T)typeof(DataSheetDesigner).GetField(name, any).GetValue(designer);
                Field<DevExpress.XtraEditors.TextEdit>("txtSheetName").EditValue = "Accounts";
                typeof(DataSheetDesigner).GetMethod("UpdateSheetPreviewAndColumns", any).Invoke(designer, new object[] { null });
                var sheet = Field<DevExpress.XtraSpreadsheet.SpreadsheetControl>("spreadsheetControl1").ActiveWorksheet;
                sheet.SelectedCell = sheet[4, 1];

                typeof(DataSheetDesigner).GetMethod("spreadsheetControl1_SelectionChanged", any).Invoke(designer, new object[] { null, System.EventArgs.Empty });

                Assert.Equal("Amount", (Field<DevExpress.XtraEditors.ListBoxControl>("lbcColumns").SelectedItem as ColumnDesignClass)?.Name);
            }
        }

        // The SAP trial balance data source reopens its saved settings: a company code left empty (saved as the empty
        // value and its delimiter) comes back empty beside the other inputs and saves again unchanged.
        [Fact]
        public void SapDataSourceReopensAnEmptyCompanyCode()
        {
            var delimiter = IntegrationSystemParameterRegistry.Instance.RegisteredParameterDelimiters.First().DisplayValue;
            string Saved(string raw) => new ParameterisedInputValue(raw, delimiter).GetSingleStringForSaving();
            var settings = new SAPNestedDataSource.SAPNestedDataSourceSettings { CompanyCode = Saved(""), FiscalYear = Saved("2024"), FinancialPeriod = Saved("3") };

            using (var screen = new SAPNestedDataSource())
            {
                screen.LoadSettings(JsonConvert.SerializeObject(settings));
                var reopened = JsonConvert.DeserializeObject<SAPNestedDataSource.SAPNestedDataSourceSettings>(screen.SaveSettings());

                Assert.Equal((Saved(""), Saved("2024"), Saved("3")), (reopened.CompanyCode, reopened.FiscalYear, reopened.FinancialPeriod));
            }
        }

        // The schemas loaded from the server register Journal twice (credit and debit): asking for Journal's schema
        // gives its first registration instead of throwing.
        [Fact]
        public void JsonSchemaForATypeWithTwoRegistrationsIsTheFirst()
        {
            var registry = (IntegrationSystemParameterRegistry)System.Activator.CreateInstance(typeof(IntegrationSystemParameterRegistry), true);
            var credit = new NJsonSchema.JsonSchema();
            registry.RegisterOrUpdateJsonSchema(new JsonSchemaRegistration<Journal>(credit, j => j.AdditionalJsonDataCredit, nameof(Journal.AdditionalJsonDataCredit)));
            registry.RegisterOrUpdateJsonSchema(new JsonSchemaRegistration<Journal>(new NJsonSchema.JsonSchema(), j => j.AdditionalJsonDataDebit, nameof(Journal.AdditionalJsonDataDebit)));

            Assert.Same(credit, registry.GetJsonSchemaForType(typeof(Journal)));
        }

        // The OLE DB data source reopens its saved settings: the query in its parameter editor, the text it runs, comes back.
        [Fact]
        public void OledbDataSourceReopensItsQuery()
        {
            var delimiter = IntegrationSystemParameterRegistry.Instance.RegisteredParameterDelimiters.First().DisplayValue;

            using (var screen = new OledbDataSource())
            using (var reopened = new OledbDataSource())
            {
                All(screen).OfType<ParameterTextEdit>().Single().CurrentValue = new ParameterisedInputValue("SELECT * FROM Accounts", delimiter);
                reopened.LoadSettings(screen.SaveSettings());

                Assert.Equal("SELECT * FROM Accounts", All(reopened).OfType<ParameterTextEdit>().Single().CurrentValue.RawValue);
            }
        }
    }
}
