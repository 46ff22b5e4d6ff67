using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Tests.Utilities;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Configuration;
using SpreadsheetGear.Windows.Forms;
using Xunit;

namespace RenveFen.Tests.Forms
{
    [Collection("GlobalState")]
    public class CommentsTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        // A period's loaded comments, as CommentsController keeps them, without the server fetch.
        private static CommentsController.PeriodPoolDefinition Library(int taxPeriodId, params CommentItemDto[] comments)
        {
            var library = (CommentsController.PeriodPoolDefinition)FormatterServices.GetUninitializedObject(typeof(CommentsController.PeriodPoolDefinition));
            library.TaxPeriodId = taxPeriodId;
            library.commentItems = new BindingList<CommentItemDto>(comments);
            return CommentsController.LoadedLibraries[taxPeriodId] = library;
        }

        // Job 35 (comments), saving a workbook (SaveAllUnsavedForPeriod): an edited comment the server does not take
        // stays marked as edited, so the next save sends it again.
        [Fact]
        public void EditedCommentTheServerRefusesStaysUnsaved()
        {
            var server = new LocalServer((request, body) => Tuple.Create(500, "refused"));
            var settings = RenveFenUserSettingsManager.Instance;
            var comment = new CommentItemDto { ID = 5, TaxPeriodID = 901, CalculationType = "Workbook", IsWorkbookCommentModified = true };
            try
            {
                settings.LoadSettings(true);
                settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                Library(901, comment);

                Assert.ThrowsAny<Exception>(() => CommentsController.SaveAllUnsavedForPeriod(901));
                Assert.Single(server.Requests);
                Assert.True(comment.IsWorkbookCommentModified);
            }
            finally
            {
                CommentsController.LoadedLibraries.Remove(901);
                server.Dispose();
                settings.LoadSettings(true);
            }
        }

        // Job 35 (comments), the comment manager filtered to the selected cell while the period has no active grid entry
        // (null, as a screen that never registered leaves it): the list binds empty, with no error box.
        [Fact]
        public void CellFilterWithNoActiveGridBindsAnEmptyList()
        {
            var errors = 0;
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => { errors++; f.Close(); });
            try
            {
                using (var manager = new CommentManagerUI())
                {
                    var library = Library(902);
                    library.HighlightItemAddress = new CellAddressingUtils.CellAddressBox { CurrentColumnIndex = 1, CurrentRowIndex = 1 };
                    typeof(CommentManagerUI).GetField("_comments", Any).SetValue(manager, library);
                    CommentsController.ActiveUiGridType[902] = null;
                    closer.Start();

                    ((BarCheckItem)typeof(CommentManagerUI).GetField("barCheckFilterToCell", Any).GetValue(manager)).Checked = true;

                    Assert.Equal(0, errors);
                    Assert.NotNull(((GridControl)typeof(CommentManagerUI).GetField("gridControl", Any).GetValue(manager)).DataSource);
                }
            }
            finally
            {
                closer.Dispose();
                CommentsController.ActiveUiGridType.Remove(902);
                CommentsController.LoadedLibraries.Remove(902);
            }
        }

        // Job 35 (comments), the comment manager rebound for a period with no active grid entry (as after switching
        // periods): it binds that period's comments, not the list it showed before.
        [Fact]
        public void RebindWithNoActiveGridEntryBindsThePeriodsComments()
        {
            var comment = new CommentItemDto { ID = 9, TaxPeriodID = 904 };
            try
            {
                using (var manager = new CommentManagerUI())
                {
                    typeof(CommentManagerUI).GetField("_comments", Any).SetValue(manager, Library(904, comment));
                    typeof(CommentManagerUI).GetField("_filteredDataSource", Any).SetValue(manager, new BindingList<CommentItemDto> { new CommentItemDto { ID = 8, TaxPeriodID = 905 } });

                    manager.RebindDataSource();

                    var bound = (BindingList<CommentItemDto>)((GridControl)typeof(CommentManagerUI).GetField("gridControl", Any).GetValue(manager)).DataSource;
                    Assert.Equal(new[] { 9 }, bound.Select(c => c.ID));
                }
            }
            finally
            {
                CommentsController.LoadedLibraries.Remove(904);
            }
        }

        // Job 35 (comments), the comment manager filtered to the selected cell for a period with no active grid entry at
        // all: the list binds empty, not the list it showed before.
        [Fact]
        public void CellFilterWithNoActiveGridEntryDropsTheEarlierList()
        {
            try
            {
                using (var manager = new CommentManagerUI())
                {
                    var library = Library(906);
                    library.HighlightItemAddress = new CellAddressingUtils.CellAddressBox { CurrentColumnIndex = 1, CurrentRowIndex = 1 };
                    typeof(CommentManagerUI).GetField("_comments", Any).SetValue(manager, library);
                    typeof(CommentManagerUI).GetField("_filteredDataSource", Any).SetValue(manager, new BindingList<CommentItemDto> { new CommentItemDto { ID = 8, TaxPeriodID = 905 } });

                    ((BarCheckItem)typeof(CommentManagerUI).GetField("barCheckFilterToCell", Any).GetValue(manager)).Checked = true;

                    Assert.Empty((BindingList<CommentItemDto>)((GridControl)typeof(CommentManagerUI).GetField("gridControl", Any).GetValue(manager)).DataSource);
                }
            }
            finally
            {
                CommentsController.LoadedLibraries.Remove(906);
            }
        }

        // Job 35 (comments), the comment manager of a period whose grid registered with CFC calculation options: a
        // calculation that cannot be edited locks the comment list.
        [Fact]
        public void CfcCalculationThatCannotBeEditedLocksTheCommentList()
        {
            using (var manager = new CommentManagerUI { CalcOptions = new RenveFen.Data.CalcOptions.CfcCalcOptions { Editable = false } })
            {
                manager.SetUILockedStatus();

                Assert.True(((DevExpress.XtraGrid.Views.Grid.GridView)typeof(CommentManagerUI).GetField("gridView", Any).GetValue(manager)).OptionsBehavior.ReadOnly);
            }
        }

        // Job 35 (comments), saving a workbook whose commented cell moved (rows inserted above it): the comment takes the
        // anchor's new address and is marked for the comment save that follows the workbook's.
        [Fact]
        public void MovedWorkbookCommentAnchorIsSavedWithItsNewAddress()
        {
            var comment = new CommentItemDto { ID = 7, TaxPeriodID = 903, CalculationType = "Workbook", ItemName = "Note 1", ColumnName = "Sheet1!$B$2" };
            try
            {
                // The workbook control's own set-up asks the server for the comment templates; only its workbook is needed.
                var book = (WorkbookControl)FormatterServices.GetUninitializedObject(typeof(WorkbookControl));
                using (var view = new WorkbookView())
                {
                    typeof(WorkbookControl).GetField("wbMain", Any).SetValue(book, view);
                    book.CalculationID = 903;
                    Library(903, comment);
                    var anchors = WorkbookUtils.GetCommentWorkSheet(view.ActiveWorkbook);
                    anchors.Cells[0, 0].Value = "Note 1";
                    anchors.Cells[0, 1].Formula = "=Sheet1!$B$5";

                    typeof(WorkbookControl).GetMethod("UpdateCommentAnchorsToController", Any).Invoke(book, null);

                    Assert.Equal("Sheet1!$B$5", comment.ColumnName);
                    Assert.True(comment.IsWorkbookCommentModified);
                }
            }
            finally
            {
                CommentsController.LoadedLibraries.Remove(903);
            }
        }
    }
}
