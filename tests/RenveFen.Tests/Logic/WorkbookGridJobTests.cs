using System;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class WorkbookGridJobTests
    {
        // Workbook/GetWorkbook: the calculation's rendered workbook comes back with its id and calculation, and its
        // file as the Base64 .xlsx the client's download decodes and writes out.
        [Fact]
        public async Task GetWorkbookReturnsTheRenderedWorkbookFile()
        {
            var db = new FakeRenveFenDbContext();
            var workbook = new DevExpress.Spreadsheet.Workbook();
            workbook.Worksheets[0].Name = "Tax";
            workbook.Worksheets[0].Cells[1, 1].Value = 125;
            RouteJobTests.CacheWorkbook(db, "TP", 5, 7, workbook);

            var result = await WorkbookLogic.GetWorkbook(db, "TP", 5, RouteJobTests.Editor("TP"));

            Assert.Equal((7, "TP", 5), (result.ID, result.CalculationType, result.CalculationID));
            var reloaded = new DevExpress.Spreadsheet.Workbook();
            reloaded.LoadDocument(Convert.FromBase64String(result.OriginalFile), DevExpress.Spreadsheet.DocumentFormat.OpenXml);
            Assert.Equal(125d, reloaded.Worksheets["Tax"].Cells[1, 1].Value.NumericValue);
        }
    }
}
