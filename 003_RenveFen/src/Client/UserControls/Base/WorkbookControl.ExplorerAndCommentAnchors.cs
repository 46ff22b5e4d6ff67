/*
 * Checks and keeps in sync the workbook's stored comments and their anchors, and opens the
 * workbook explorer and import comparison dialogs. Comments come from CommentsController for the
 * current CalculationID, and their GroupName is matched against the live worksheet names so that
 * comments pointing at missing sheets can be redirected in a modal dialog.
 * RefreshCommentAnchorsFromController writes one row per comment onto the comment worksheet: the
 * name in column 0 and a formula to its address in column 1. UpdateCommentAnchorsToController
 * later reads those formulas back, so the workbook's own reference tracking moves the anchors.
 * Both sync methods set _suspendHighlights while they work and unprotect the comment sheet, then
 * protect it again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Customization;
using SourceGrid;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using static RenveFen.Client.UserControls.Base.WorkbookControl;
using RenveFen.Data.DataIntegration;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        private void workbookExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowWorkbookExplorer();
        }

        private void ShowWorkbookExplorer()
        {
            WorkbookExplorer wbE = new WorkbookExplorer(wbMain.ActiveWorkbookSet);
            // The flag is true only while the modal explorer is open, because ShowDialog blocks
            // until the dialog closes.
            WorkbookExplorerIsOpen = true;
            wbE.ShowDialog();
            WorkbookExplorerIsOpen = false;
            wbE.Dispose();
        }

        private void compareImportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opened modally for the current integration definition and disposed once it closes.
            var fDataImportsReview = new RenveFen.Client.Forms.Integration.ImportCompare(CurrentIntegrationDefinition);
            fDataImportsReview.ShowDialog();

            fDataImportsReview.Dispose();
        }
        /// <summary>
        ///  check whether each comment anchor refers to a valid worksheet name
        /// </summary>
        public void CheckCommentAnchors()
        {
            // The lock is taken and released here only if the caller did not already hold it, so a
            // caller that holds the lock still holds it afterwards.
            bool HasLock = wbMain.ActiveWorkbookSet.HasLock;
            if (!HasLock) wbMain.GetLock();

            List<CommentItemDto> comments = CommentsController.GetCommentsForWorkbook(CalculationID);

            // Example: three comments on "Old" and one on "Sheet1", with only Sheet1 present, give
            // sheetNameWithProblem = ["Old"] and three entries in brokenComments.
            List<string> sheetNameWithProblem = new List<string>();
            List<string> wsList = new List<string>();
            List<RedirectCommentReferences.brokenCommentDef> brokenComments = new List<RedirectCommentReferences.brokenCommentDef>();

            // first collect sheets with a problem (avoid double names as only one is usefull to provide feedback)
            if (comments.Count() != 0)
            {
                // Sheet names are only gathered when there are comments; with none, both problem
                // lists stay empty and no dialog is shown.
                foreach (var ws in wbMain.ActiveWorkbook.Worksheets)
                {
                    wsList.Add(((IWorksheet)ws).Name); // also collect all sheetNames for later
                }

                foreach (var item in comments)
                {
                    // List.Contains compares strings exactly, so a GroupName that differs from the
                    // sheet name only in case also counts as broken.
                    if (!(wsList.Contains(item.GroupName))) // check whether sheetname is incorrect
                    {

                        if (!(sheetNameWithProblem.Contains(item.GroupName))) sheetNameWithProblem.Add(item.GroupName);

                        RedirectCommentReferences.brokenCommentDef brokenComment = new RedirectCommentReferences.brokenCommentDef();
                        brokenComment.Comment = item.Comment;
                        brokenComment.LastAddress = item.MetaAddress;
                        brokenComment.sheetName = item.GroupName;

                        brokenComments.Add(brokenComment);
                    }
                }
            }

            if (sheetNameWithProblem.Count() > 0)
            {
                RedirectCommentReferences updateForm = new RedirectCommentReferences();

                // The dialog gets every current sheet name together with the broken entries before
                // it opens modally.
                updateForm.CoupleData(CalculationID, wsList, sheetNameWithProblem, brokenComments);
                updateForm.ShowDialog();
            }

            if (!HasLock) wbMain.ReleaseLock();
        }
        /// <summary>
        ///  adds comment to meta comment sheet
        /// </summary>
        private void RefreshCommentAnchorsFromController()
        {
            // Highlights stay suspended for the whole sync and are turned back on at the end.
            _suspendHighlights = true;
            List<CommentItemDto> comments = CommentsController.GetCommentsForWorkbook(CalculationID);

            List<string> sheetNameWithProblem = new List<string>();
            List<string> wsList = new List<string>();
            List<RedirectCommentReferences.brokenCommentDef> brokenComments = new List<RedirectCommentReferences.brokenCommentDef>();

            // first collect sheets with a problem (avoid double names as only one is usefull to provide feedback)
            if (comments.Count() != 0)
            {
                foreach (var ws in wbMain.ActiveWorkbook.Worksheets)
                {
                    wsList.Add(((IWorksheet)ws).Name); // also collect all sheetNames for later
                }

                foreach (var item in comments)
                {
                    if (!(wsList.Contains(item.GroupName)))
                    {

                        if (!(sheetNameWithProblem.Contains(item.GroupName))) sheetNameWithProblem.Add(item.GroupName);

                        RedirectCommentReferences.brokenCommentDef brokenComment = new RedirectCommentReferences.brokenCommentDef();
                        brokenComment.Comment = item.Comment;
                        brokenComment.LastAddress = item.MetaAddress;
                        brokenComment.sheetName = item.GroupName;

                        brokenComments.Add(brokenComment);
                    }
                }
            }

            // This is the same broken-sheet check as CheckCommentAnchors but without the lock
            // handling. The comments list is not re-read after the dialog, so the rows below use
            // the values fetched at the start.
            if (sheetNameWithProblem.Count() > 0)
            {
                RedirectCommentReferences updateForm = new RedirectCommentReferences();

                updateForm.CoupleData(CalculationID, wsList, sheetNameWithProblem, brokenComments);
                updateForm.ShowDialog();
            }

            int r = 0;
            if (comments.Count() != 0)
            {
                IWorksheet commentSheet = WorkbookUtils.GetCommentWorkSheet(wbMain.ActiveWorkbook);
                IRange usedRange = commentSheet.UsedRange;
                WorkbookUtils.UnprotectSheet(commentSheet);
                commentSheet.ProtectContents = false;
                // New rows are appended after the used range. Example: a used range of 5 rows and
                // two comments not yet listed gives r = 1 then 2, so they are written to rows 5
                // and 6.
                int offSet = usedRange.RowCount;

                foreach (var item1 in comments)
                {
                    bool inHere = false;
                    for (int v = 0; v < offSet; v++)
                    {
                        if (commentSheet.Cells[v, 0].Text != null)
                        {
                            // The match ignores case and surrounding spaces, so " abc" and "ABC"
                            // count as the same comment. UpdateCommentAnchorsToController compares
                            // names exactly instead.
                            if (item1.ItemName.Trim().ToUpper() == commentSheet.Cells[v, 0].Text.Trim().ToUpper())
                            {
                                inHere = true;
                            }
                            if (inHere) break;
                        }
                    }
                    if (!inHere)
                    {
                        r = r + 1;
                        int rr = offSet + r - 1;
                        commentSheet.Cells[rr, 0].Value = item1.ItemName;
                        // The anchor is stored as a live formula, so the spreadsheet moves it when
                        // rows or columns move and turns it into #REF! when its target is deleted.
                        commentSheet.Cells[rr, 1].Formula = "=" + item1.MetaAddress;
                    }
                }
                commentSheet.ProtectContents = true;
                WorkbookUtils.ProtectSheet(commentSheet);
            }

            _suspendHighlights = false;
        }

        private void UpdateCommentAnchorsToController()
        {
            _suspendHighlights = true;
            List<CommentItemDto> comments = CommentsController.GetCommentsForWorkbook(CalculationID);

            IWorksheet commentSheet;

            List<CommentItemDto> x = new List<CommentItemDto>();

            // load multicomment sheet
            commentSheet = WorkbookUtils.GetCommentWorkSheet(wbMain.ActiveWorkbook);

            WorkbookUtils.UnprotectSheet(commentSheet);
            commentSheet.ProtectContents = false;

            IRange usedRange = commentSheet.UsedRange;

            // also check if comments still exists with the correct coordinates
            List<int> cref = new List<int>();
            // Rows are walked by index over the used range. Matching rows are updated, and the
            // indexes of rows to remove are collected in ascending order in cref.
            int v = 0;
            while (v < usedRange.RowCount)
            {
                CommentItemDto ct1 = null;
                try
                {
                    // Any exception during the lookup is swallowed, which leaves ct1 null so the
                    // row is treated as a deleted comment.
                    ct1 = comments.Where(t => t.ItemName == commentSheet.Cells[v, 0].Text).FirstOrDefault();
                }
                catch
                {
                }

                // The comment no longer exists in the controller, so only its sheet row is
                // removed; nothing is sent to the controller.
                if (ct1 == null) // deleted comments 
                {
                    cref.Add(v);

                }
                else // also update fields when comment is refound with correct coordinates
                {
                    string rowCo = commentSheet.Cells[v, 1].Formula.Replace("=", "");
                    rowCo = rowCo.Trim();

                    // A #REF! anywhere in the address means the anchored cell was deleted. The
                    // comment is then deleted through the controller and its row is queued for
                    // removal.
                    if (rowCo == "#REF!" || (rowCo.Contains("#REF!")) || (rowCo.StartsWith("#REF!")))
                    {
                        x.Add(ct1);
                        cref.Add(v);
                    }
                    else
                    {
                        // A live anchor formula follows row and column moves in the workbook, so
                        // its current address, without the '=', is copied back into ColumnName. A
                        // changed address marks the comment modified, so the comment save that
                        // follows the workbook's (SaveAllUnsavedForPeriod) sends it to the server.
                        if (ct1.ColumnName != rowCo) ct1.IsWorkbookCommentModified = true;
                        ct1.ColumnName = rowCo;
                    }
                }
                v++;
            }

            if (x.Count > 0 || cref.Count > 0)
            {
                foreach (var item in x)
                {
                    CommentsController.DeleteComment(item.ID);
                }

                comments = CommentsController.GetCommentsForWorkbook(CalculationID);

                // Rows are deleted from the highest index down. Deleting row 2 first would shift a
                // queued row 7 up to 6, and the wrong row would then be removed.
                for (int v1 = cref.Count - 1; v1 >= 0; v1--)
                {
                    commentSheet.Range[cref[v1], 0].EntireRow.Delete(DeleteShiftDirection.Up);
                }
            }
            commentSheet.ProtectContents = true;
            WorkbookUtils.ProtectSheet(commentSheet);

            _suspendHighlights = false;
        }

        /// <summary>
        /// Disposes the designer-created components before passing disposal to the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
