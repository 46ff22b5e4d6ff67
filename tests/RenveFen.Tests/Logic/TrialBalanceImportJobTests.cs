/*
 * One xUnit test runs WorkbookLogic.ImportTrialBalance against a fake context whose mocked
 * workbook cache serves an in-memory spreadsheet. It checks both the sheet the route writes and
 * the MergedReport rows it stores. The same CSV text goes in twice: once split into the parsed
 * lines and once Base64-encoded as the trial balance's original file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Data;
using TrialBalance = RenveFen.Data.TrialBalance;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using MergedReportEntity = RenveFen.Framework.Model.Entities.MergedReport;

namespace RenveFen.Tests.Logic
{
    public class TrialBalanceImportJobTests
    {
        // Workbook/ImportTrialBalance: the chosen rows of the file are merged into the RenveFen_TB sheet (sheet column
        // i = the i-th selected file column) and stored as a new trial balance version with its file, selections
        // and classifier allocation.
        [Fact]
        public async Task ImportedTrialBalanceRowsLandInTheSheetAndANewVersion()
        {
            var db = new FakeRenveFenDbContext();
            db.CalcHeader.Add(new CalcHeader { TaxPeriodId = 10, CalculationStateId = 4, CalculationType = new RenveFen.Framework.Model.Entities.CalculationType { CalculationTypeID = 1 } });
            db.Workbook.Add(new Workbook { WorkbookID = 1, CalculationType = "TP", CalculationID = 10 });
            var workbook = new DevExpress.Spreadsheet.Workbook();
            // Only "Face" exists, so the RenveFen_TB sheet read below has to be created by the
            // route.
            workbook.Worksheets.Add("Face");
            // The cache serves this workbook as TP/10 with workbook ID 1, matching the Workbook
            // row above.
            RouteJobTests.CacheWorkbook(db, "TP", 10, 1, workbook);
            // Column 5 holds the key and column 6 the amount; with SelectedRows "0,1" only A100
            // and B200 are chosen, and C300 is left out.
            var file = "x,x,x,x,x,A100,150\nx,x,x,x,x,B200,-20\nx,x,x,x,x,C300,5\n";
            var lines = file.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(',')).ToList();
            var tb = new TrialBalance { CalculationType = "TP", CalculationID = 10, SelectedColumns = "5,6", ColumnTypes = "Key,Amount", KeyColumn = 5, SelectedRows = "0,1", OriginalFile = Convert.ToBase64String(Encoding.UTF8.GetBytes(file)) };

            await WorkbookLogic.ImportTrialBalance(db, 2, "TP", 10, "RenveFen_TB", null, tb, "0,1", new List<string[]>(), lines,
                new List<string>(), new Dictionary<string, int> { { "A100", 7 } }, RouteJobTests.Editor("TP"));

            var sheet = workbook.Worksheets["RenveFen_TB"];
            // Three rows of two cells are read and the first five values kept: A100, 150, B200,
            // -20, then row 2's first cell, which must be empty because C300 was not selected.
            Assert.Equal("A100|150|B200|-20|", string.Join("|", Enumerable.Range(0, 3).SelectMany(r => new[] { sheet.Cells[r, 0].Value.ToString(), sheet.Cells[r, 1].Value.ToString() }).Take(5)));
            MergedReportEntity stored = Assert.Single(db.MergedReport);
            // The stored version is 1, the company is 2 as passed in, and CreatedByUserID 4 comes
            // from the editor lock.
            Assert.Equal((2, 1, (int?)null, "5,6", "0,1", 5, 4), (stored.CompanyID, stored.Version, stored.WorksheetRow, stored.SelectedColumns, stored.SelectedRows, stored.KeyColumn, stored.CreatedByUserID));
            Assert.Equal(file, Encoding.UTF8.GetString(stored.OriginalFile));
            var classifier = Assert.Single(db.MergedReportClassifier);
            // The key-to-classifier map {A100: 7} becomes one classifier row linked to the new
            // report's ID.
            Assert.Equal((stored.MergedReportID, "A100", 7), (classifier.MergedReportID, classifier.KeyValue, classifier.ClassifierID));
            Assert.Empty(db.Lock);
        }
    }
}
