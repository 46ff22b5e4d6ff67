using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RenveFen.Upgrades.Infrastructure.Scripts;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Configuration;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace RenveFen.Tests.Utilities
{
    public class UtilityRulesTests
    {
        // Data import re-run (ImportCompare): rows gone from the new data are dropped unless their
        // key is to be kept; new rows are added; the merged list is in key order.
        [Fact]
        public void OrderedListMergeKeepsOnlyPreservedDeletedRows()
        {
            var result = OrderedListMerger.Merge(new[] { "a", "b", "c" }, new[] { "d", "a" }, new[] { "b" }, x => x);

            Assert.Equal(new[] { "a", "b", "d" }, result.MergedResult);
            Assert.Equal(new[] { "b", "c" }, result.DeletedItems);
            Assert.Equal(new[] { "d" }, result.InsertedItems);
            Assert.Equal(OrderedListMergeResultItemState.Unchanged, result.FullResult.Single(x => x.Item == "a").State);
            Assert.Equal(OrderedListMergeResultItemState.Inserted, result.FullResult.Single(x => x.Item == "d").State);
            Assert.Throws<ArgumentException>(() => OrderedListMerger.Merge(new string[0], new[] { "a", "a" }, null, x => x));
        }

        // Data import sheet (IntegrationDefinitionUtils): a kept deleted row stays as Updated, a dropped one is Deleted.
        [Fact]
        public void OrderedListMergeMarksKeptDeletedRowsUpdated()
        {
            var result = OrderedListMerger.Merge(new[] { "a", "b", "c" }, new[] { "a" }, new[] { "b" }, x => x);

            Assert.Equal(OrderedListMergeResultItemState.Updated, result.FullResult.Single(x => x.Item == "b").State);
            Assert.Equal(OrderedListMergeResultItemState.Deleted, result.FullResult.Single(x => x.Item == "c").State);
        }

        // Data import (ImportBase): keys of the new data are compared with the old; blank keys are ignored.
        [Fact]
        public void MergerFindsNewDeletedAndDuplicateKeys()
        {
            var results = new Merger<string, string>(new List<string> { "a", "b", "", "c" }, new List<string> { "b", "d", "b", "", "c" }, x => x, string.IsNullOrEmpty).GetResults();

            Assert.Equal(new[] { "d" }, results.NewKeys);
            Assert.Equal(new[] { "a" }, results.DeletedKeys);
            Assert.Equal(new[] { "b" }, results.DuplicateKeys);
        }

        // Job 35 (comments): a comment finds its cell again by address; a missing Section on the sought address matches any.
        [Fact]
        public void CommentCellAddressesMatchOnTheirKeys()
        {
            CellAddressingUtils.CellAddressBox Address(string rowKey, string section) => new CellAddressingUtils.CellAddressBox
                { ColumnGroupKey = "CY", ColumnKey = "Amount", ItemName = "Wear and tear", GroupCode = "CTC_D", RowKey = rowKey, Section = section };
            var cell = Address("17", "A");
            cell.CurrentRowIndex = 4;

            Assert.True(cell.IsAddressEqual(Address("17", "A")));
            Assert.True(cell.IsAddressEqual(Address("17", null)));
            Assert.False(cell.IsAddressEqual(Address("17", "B")));
            Assert.False(cell.IsAddressEqual(Address("18", "A")));
            Assert.False(cell.IsAddressEqual(null));
        }

        // Job 35 (comments): a column group covers ColSpan columns from ColIndex, so of two adjacent groups
        // the second one names its own first column, and the column after a group is in none.
        [Fact]
        public void CommentColumnGroupsCoverTheirSpanOnly()
        {
            var table = new RenveFen.Client.Helpers.Comments.AddressTable();
            table.AddColumnGroup("Current year", "CY", 1, 0, 2, "");
            table.AddColumnGroup("Prior year", "PY", 3, 0, 2, "");

            Assert.Equal("Prior year", table.GetColumnGroupNameByXY(1, 3));
            Assert.Equal("PY", table.GetColumnGroupKeyByXY(1, 3));
            Assert.Null(table.GetColumnGroupDefByXY(1, 5));
        }

        // Database upgrade scripts: the number and kind come from the script's name.
        [Fact]
        public void SqlScriptNumberAndTypeComeFromItsName()
        {
            var create = new SqlScript("C_07_Tables", "");
            var general = new SqlScript("G_12_Views", "");
            var update = new SqlScript("U_Rates_00420101", "");
            var fix = new SqlScript("F_Rates_01310101", "");
            var inFolder = new SqlScript("Upgrades\\183.sql", "");

            Assert.Equal(Tuple.Create(7, ScriptType.Create), Tuple.Create(create.ScriptNumber, create.ScriptType));
            Assert.Equal(Tuple.Create(12, ScriptType.General), Tuple.Create(general.ScriptNumber, general.ScriptType));
            Assert.Equal(Tuple.Create(42, ScriptType.Change), Tuple.Create(update.ScriptNumber, update.ScriptType));
            Assert.Equal(Tuple.Create(131, ScriptType.Fixes), Tuple.Create(fix.ScriptNumber, fix.ScriptType));
            Assert.Equal(Tuple.Create(183, ScriptType.Change), Tuple.Create(inFolder.ScriptNumber, inFolder.ScriptType));
            Assert.False(SqlScript.TryParseScriptNumberFromName("C_xx_Tables", out var number));
            Assert.Equal(-1, number);
            Assert.Throws<ArgumentException>(() => new SqlScript("X_01_Other", ""));
        }

        // Attachments (Calculation/AddDocument...) travel as Base64 lines of 2048 characters.
        [Fact]
        public void FileSplitIntoLinesJoinsBackToTheSameBytes()
        {
            var bytes = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            var lines = FileUtils.SplitFile(bytes);

            Assert.Equal(new[] { 2048, 2048, 2048, 524 }, lines.Select(x => x.Length));
            Assert.Equal(bytes, FileUtils.JoinFile(lines));
            Assert.Null(FileUtils.SplitFile(null));
        }

        // CSV import/export of data sheets: quoted fields survive a write and read.
        [Fact]
        public void CsvWrittenAndParsedGivesTheSameCells()
        {
            var lines = new List<string[]> { new[] { "Name", "Value" }, new[] { "a, b", "say \"hi\"" } };
            var parsed = FileUtils.ParseCsv(FileUtils.WriteCSV(lines));

            Assert.Equal(lines, parsed);
            Assert.Equal(new[] { "1", "2" }, FileUtils.ParseCsv(Encoding.UTF8.GetBytes("1;2"), delimiter: ";").Single());
        }

        // Protect sheet with a password (RenveFenProtectSheetViewModel): each sheet's password survives a save and reopen.
        [Fact]
        public void SheetPasswordsSurviveSaveAndReopen()
        {
            var workbook = new DevExpress.Spreadsheet.Workbook();
            workbook.Worksheets.Add("A").SetRenveFenCustomPassword("pa", "ann");
            workbook.Worksheets.Add("B").SetRenveFenCustomPassword("pb", "bob");
            var reopened = new DevExpress.Spreadsheet.Workbook();
            reopened.LoadDocument(workbook.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.Xlsx));

            Assert.Equal("pa", reopened.Worksheets["A"].GetRenveFenCustomPassword());
            Assert.Equal("pb", reopened.Worksheets["B"].GetRenveFenCustomPassword());
        }

        // Reference codes screen (ReferenceCodeUI): a reference type without its "(id)" is refused and the
        // code keeps the type it had.
        [Fact]
        public void RefusedReferenceTypeLeavesTheCodeAsItWas()
        {
            var code = new RenveFen.Client.Helpers.PropertyEditor.ReferenceCodeUI { ReferenceType = "VAT - (12)" };

            Assert.Throws<InvalidDataException>(() => code.ReferenceType = "VAT");
            Assert.Equal("VAT - (12)", code.ReferenceType);
            Assert.Equal(12, code.ReferenceTypeID);
        }

        [Fact]
        public void ZippedFileUnzipsToTheSameContent()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            try
            {
                var content = Encoding.UTF8.GetBytes("tax data");
                File.WriteAllBytes(dir + "data.zip", ZipUtils.ZipFile(content, "folder/data.txt"));

                Assert.Equal("Operation Complete", ZipUtils.UnzipFile(dir, "data.zip"));
                Assert.Equal(content, File.ReadAllBytes(dir + "data.txt"));
                Assert.Equal("File Not Found", ZipUtils.UnzipFile(dir, "missing.zip"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // Settings binding with an object factory: a list of interface-typed settings is made item by item by
        // the factory from each item's section, and each item is then filled from it.
        [Fact]
        public void FactoryBindingFillsAListOfInterfaceTypedSettings()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Name"] = "main",
                ["Sinks:0:Kind"] = "file",
                ["Sinks:0:Path"] = "log.txt",
                ["Sinks:1:Kind"] = "file",
                ["Sinks:1:Path"] = "audit.txt",
            }).Build();
            var settings = new BoundSettings();

            configuration.Bind(settings, (type, section) => section["Kind"] == "file" ? new FileSink() : null);

            Assert.Equal("main", settings.Name);
            Assert.Equal(new[] { "log.txt", "audit.txt" }, settings.Sinks.Select(s => Assert.IsType<FileSink>(s).Path));
        }

        public interface ISink { }
        public class FileSink : ISink { public string Path { get; set; } }
        public class BoundSettings { public string Name { get; set; } public List<ISink> Sinks { get; set; } }
}
}
