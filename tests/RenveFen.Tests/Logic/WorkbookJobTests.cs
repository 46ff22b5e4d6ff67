using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Utilities.WaitOperations;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class WorkbookJobTests
    {
        // Workbook/PreviewWorksheetReportDuplicateCheck (WorkbookLogic.GetMergedReportDuplicateCheck): the saved
        // report's rows are read back from its sheet and keyed on the report's key column; a key found twice in
        // the sheet but only once in the new file is reported as a merge issue, a key matching one to one is not.
        [Fact]
        public async Task WorksheetReportDuplicateCheckReportsKeysThatLoseRows()
        {
            var db = new FakeRenveFenDbContext();
            db.MergedReport.Add(new MergedReport { MergedReportID = 1, CalculationType = "TP", CalculationID = 10, WorksheetRow = 3, SelectedColumns = "0,1", KeyColumn = 0 });
            var workbook = new DevExpress.Spreadsheet.Workbook();
            var sheet = workbook.Worksheets.Add("Data");
            string[] keys = { "A1", "A1", "B2" };
            for (int row = 0; row < keys.Length; row++)
            {
                sheet.Cells[row, 0].Value = keys[row];
                sheet.Cells[row, 1].Value = row + 5;
            }
            RouteJobTests.CacheWorkbook(db, "TP", 10, 1, workbook);

            var result = await WorkbookLogic.GetMergedReportDuplicateCheck(db, "TP", 10, null, 3, "Data", Encoding.UTF8.GetBytes("A1,9\nB2,7\nC3,1\n"));

            Assert.Equal(new[] { "A1|5", "A1|6", "B2|7" }, result.OriginalLines.Select(l => string.Join("|", l)));
            Assert.Equal(3, result.NewLines.Count);
            var issue = Assert.Single(result.MergeIssues);
            Assert.Equal("A1 0,1 0", issue.Key + " " + string.Join(",", issue.OriginalRows) + " " + string.Join(",", issue.NewRows));
        }

        // Job 52 (attachments, Workbook/AddAttachment): under the screen lock, a file attached to a cell that already has
        // an attachment name is stored for the calculation under that name, after the name's last attachment, with the
        // file's bytes, and the route saves it itself.
        [Fact]
        public async Task AttachmentIsStoredAfterTheCellsLastOne()
        {
            var db = new FakeRenveFenDbContext();
            db.WorksheetAttachment.Add(new WorksheetAttachment { WorksheetAttachmentID = 1, CalculationType = "TP", CalculationID = 10, DefinedName = "_____ATTACH_____B2", Sequence = 2, FileName = "old.pdf" });
            var workbook = new DevExpress.Spreadsheet.Workbook();
            workbook.Worksheets.Add("Data");
            workbook.DefinedNames.Add("_____ATTACH_____B2", "=Data!B2");
            RouteJobTests.CacheWorkbook(db, "TP", 10, 1, workbook);
            var li = await SaveJobTests.HeldScreenLock(db, "TP");
            var saves = SaveJobTests.SavesOnceChanged(db, () => db.WorksheetAttachment.Count() == 2);

            await WorkbookLogic.AddAttachment(db, "TP", 10, "Data!B2", "new.pdf", "_____ATTACH_____B2", new[] { System.Convert.ToBase64String(new byte[] { 7, 8 }) }, li);

            var added = db.WorksheetAttachment.Single(a => a.FileName == "new.pdf");
            Assert.Equal(("TP", 10, "_____ATTACH_____B2", 3), (added.CalculationType, added.CalculationID, added.DefinedName, added.Sequence));
            Assert.Equal(new byte[] { 7, 8 }, added.Attachment);
            Assert.True(saves() > 0);
        }

        // Workbook/DeleteAttachment: deleting a calculation's last attachment clears its cell's marker and drops the
        // cell's attachment name along with the stored attachment.
        [Fact]
        public async Task DeletingTheLastAttachmentClearsItsCell()
        {
            var db = new FakeRenveFenDbContext();
            db.WorksheetAttachment.Add(new WorksheetAttachment { WorksheetAttachmentID = 1, CalculationType = "TP", CalculationID = 10, DefinedName = "_____ATTACH_____B2", Sequence = 1, FileName = "old.pdf" });
            db.CalcHeader.Add(new CalcHeader { TaxPeriodId = 10, CalculationType = new CalculationType { CalculationTypeID = 1 } });
            db.Workbook.Add(new Workbook { WorkbookID = 1, CalculationID = 10 });
            var workbook = new DevExpress.Spreadsheet.Workbook();
            workbook.Worksheets.Add("Data").Cells["B2"].Value = "@";
            workbook.DefinedNames.Add("_____ATTACH_____B2", "=Data!B2");
            RouteJobTests.CacheWorkbook(db, "TP", 10, 1, workbook);

            await WorkbookLogic.DeleteAttachment(db, 1, RouteJobTests.Editor("TP"));

            Assert.Empty(db.WorksheetAttachment);
            Assert.True(workbook.Worksheets["Data"].Cells["B2"].Value.IsEmpty);
            Assert.Empty(workbook.DefinedNames);
        }

        // Workbook/DeleteWorksheetReportRows under a once-off lock: when the first progress update to the client fails,
        // the call fails and the once-off lock it took is still released, so the screen is not left locked.
        [Fact]
        public async Task WorksheetReportRowDeletionReleasesItsOnceOffLockWhenProgressFails()
        {
            var db = new FakeRenveFenDbContext();
            CallContext.LogicalSetData("WaitOperationId", Guid.NewGuid());
            try
            {
                WaitOperationUpdateChannel.CreateWaitOperationUpdateChannelIfAvailable((id, t) => throw new InvalidOperationException("client gone"), (id, t) => Task.CompletedTask);
                await Assert.ThrowsAsync<InvalidOperationException>(() => WorkbookLogic.DeleteWorksheetReportRows(db, "TP", 10, 0, new List<int> { 1 }, RouteJobTests.Editor("TP")));
            }
            finally
            {
                WaitOperationUpdateChannel.ClearAllWaitOperationContext();
            }
            Assert.Empty(db.Lock);
        }
    }
}
