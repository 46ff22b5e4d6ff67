/*
 * Seeds a trial-balance calculation for type "TP" and ID 10: a calc header, a stored workbook row,
 * a merged report row and a cached spreadsheet holding two RenveFen_TB sheets plus a Data sheet.
 * WorkbookLogic.DeleteTrialBalance then runs once. The test checks the report row is gone, only
 * the TB sheets are dropped, the workbook file is written back and the lock table ends empty.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

namespace RenveFen.Tests.Logic
{
    public class DtcPassthroughJobTests
    {
        // Workbook/DeleteTrialBalance (through UpdateAllMappingsAndRecalculate's accrual branch): the stored trial
        // balance and both trial balance sheets are removed, other sheets are kept, the workbook is saved back, and
        // the once-off lock is released.
        [Fact]
        public async Task DeleteTrialBalanceRemovesTheTrialBalanceAndItsSheets()
        {
            var db = new FakeRenveFenDbContext();
            db.CalcHeader.Add(new CalcHeader { Id = 30, TaxPeriodId = 10, CalculationTypeId = 1, CalculationType = new CalculationType { CalculationTypeID = 1 } });
            db.Workbook.Add(new Workbook { WorkbookID = 1 });
            // This merged report row, version 1, stands for the stored trial balance and must be
            // gone after the call.
            db.MergedReport.Add(new MergedReport { MergedReportID = 1, CalculationType = "TP", CalculationID = 10, Version = 1 });
            var sheets = new DevExpress.Spreadsheet.Workbook();
            sheets.Worksheets.Add("RenveFen_TB");
            sheets.Worksheets.Add("RenveFen_TB_ColumnFilter");
            sheets.Worksheets.Add("Data");
            // The spreadsheet is cached under the same type, ID and version, so the asserts on
            // sheets below see the instance DeleteTrialBalance edits.
            RouteJobTests.CacheWorkbook(db, "TP", 10, 1, sheets);

            await WorkbookLogic.DeleteTrialBalance(db, "TP", 10, RouteJobTests.Editor("TP"));

            Assert.Empty(db.MergedReport);
            Assert.Contains(sheets.Worksheets, s => s.Name == "Data");
            // StartsWith covers both RenveFen_TB and RenveFen_TB_ColumnFilter in one check.
            Assert.DoesNotContain(sheets.Worksheets, s => s.Name.StartsWith("RenveFen_TB"));
            // A non-null OriginalFile shows the edited workbook was saved back to its row.
            Assert.NotNull(db.Workbook.Single().OriginalFile);
            // An empty lock table shows the lock taken for the call was released.
            Assert.Empty(db.Lock);
        }
    }
}
