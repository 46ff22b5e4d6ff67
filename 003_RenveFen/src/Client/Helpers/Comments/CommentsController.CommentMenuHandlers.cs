#pragma warning disable CA1416
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MoreLinq;

using Newtonsoft.Json;

using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
#endregion


namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        #region Event Handling
        static void GeneralStats_Click(object sender, EventArgs e)
        {
            // The sender must be a ToolStripMenuItem whose Tag is a boxed int period id, because
            // the cast unboxes it directly into taxPeriodId.
            ToolStripMenuItem clickedToolstripItem = sender as ToolStripMenuItem;
            int taxPeriodId = (int)clickedToolstripItem.Tag;
            // RollForward is a bool, so the rolling and non-rolling counts add up to the total;
            // for example, 10 comments with 4 rolling show 4 and 6.
            int totals = LoadedLibraries[taxPeriodId].commentItems.Where(x => x.RollForward).Count();
            int totalsnot = LoadedLibraries[taxPeriodId].commentItems.Where(x => !x.RollForward).Count();
            MessageBox.Show("Total Comments For Period: " + LoadedLibraries[taxPeriodId].commentItems.Count.ToString() + "\nTotal Rolling Comments: " + totals.ToString() + "\nTotal Non Rolling Comments: " + totalsnot.ToString());
        }

        /// <summary>
        /// when the mouse over a cell we have to put the tooltip data
        /// </summary>

        static void Grid_CellMouseEnter(object s_ender, DataGridViewCellEventArgs e_arg)
        {
            // Header cells report index -1, so only body cells get a tooltip.
            if (e_arg.ColumnIndex >= 0 && e_arg.RowIndex >= 0)
            {
                var grid = s_ender as OneClickEditSpanningDataGridView;
                PeriodPoolDefinition myPeriod = GetTaxPeriodDataByGrid(grid);

                var c = grid.Rows[e_arg.RowIndex].Cells[e_arg.ColumnIndex];
                if (c.Value != null)
                {
                    GetTriangleNames(c);

                    if (myPeriod.commentItems != null)
                    {
                        // The address table maps the grid cell to its address box; when no box is
                        // found, or the cell has no Tag, the tooltip is left as it was.
                        var addressTable = myPeriod.GetGridLinkDefByGrid(grid).addressTable;
                        var caBox = addressTable.GetCellAddressByGridCell(c);

                        if (caBox != null)
                            if (c.Tag != null)
                            {
                                CellTag celTag = c.Tag as CellTag;
                                String cellToolTipString = "";
                                if (celTag != null)
                                {
                                    //if the user said that you are not going to display the comments, then you are going to have only the "shown comments"

                                    if (!RenveFenUserSettingsManager.Instance.CurrentSettings.DisplayCommentsInTooltips)
                                    {
                                        // With comments turned off in the user settings, the
                                        // tooltip is just the CellTag's stored text plus a Full
                                        // Value line, and the method returns before any comment is
                                        // appended.
                                        if (celTag.Cell.ToolTipText != null)
                                            c.ToolTipText = celTag.Cell.ToolTipText;
                                        else
                                            c.ToolTipText = "";

                                        //just to have the value at the end!!!!!!!
                                        string cellValue = "0.00";
                                        if (c.Value != null)
                                            cellValue = c.Value.ToString();

                                        // The check ignores case, so a stored tooltip that already
                                        // has a "Full Value:" line keeps it and gets no second
                                        // one.
                                        if (!c.ToolTipText.ToUpper().Contains("FULL VALUE:"))
                                        {
                                            // A newline separator is added only when there is
                                            // earlier text, so a cell with no stored tooltip shows
                                            // just "Full Value: x".
                                            if (c.ToolTipText.Length > 0)
                                                c.ToolTipText += "\n";

                                            c.ToolTipText += "Full Value: " + cellValue;
                                        }
                                        return;
                                    }

                                    else
                                    {
                                        // In comment mode the text starts from the CellTag's
                                        // stored tooltip, not from c.ToolTipText, so repeated
                                        // hovers rebuild the tooltip instead of stacking comment
                                        // blocks.
                                        if (celTag.Cell.ToolTipText != null && celTag.Cell.ToolTipText.Length > 0)
                                            cellToolTipString = celTag.Cell.ToolTipText;
                                    }
                                }

                                // this will display the faeture for table which are not populated. Will display fulll value
                                if (cellToolTipString.Length == 0)
                                    cellToolTipString = "Full Value: " + c.Value.ToString();
                                else
                                    cellToolTipString += "\nFull Value: " + c.Value.ToString();

                                // Each attached comment not already seen, as judged by
                                // List.Contains, adds one block: a blank line, the creation date,
                                // the user, the comment with rich-text formatting stripped, and an
                                // optional Validated line.
                                string endToolTipText = "\n";
                                var tmpList = new List<CommentItemDto>();
                                foreach (CommentItemDto item in caBox.AttachedComments)
                                    if (!tmpList.Contains(item))
                                    {
                                        {
                                            tmpList.Add(item);
                                            var hasCheckboxes = (item.checkListItems.Count > 0);
                                            // endToolTipText is reset for every item, so each
                                            // append carries only that item's block.
                                            endToolTipText = "\n";
                                            endToolTipText += "\n" + item.DateCreated + "\n";
                                            endToolTipText += item.CreatedByUser + ":\n";
                                            endToolTipText += item.Comment.StripRichTextFormat() + "\n";
                                            // The Validated marker needs at least one checklist
                                            // item as well as the flag, so a validated comment
                                            // without a checklist shows no marker.
                                            if (hasCheckboxes && item.CheckListValidated)
                                                endToolTipText += "Validated \n";
                                            endToolTipText += "\n";
                                            cellToolTipString += endToolTipText;
                                        }
                                    }

                                // The finished text replaces the cell tooltip on every mouse
                                // enter.
                                c.ToolTipText = cellToolTipString;
                            }

                    }

                }
            }

        }

        static void CommentItemapproveAndSaveAllCommentsOnClick(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedToolstripItem = sender as ToolStripMenuItem;
            int taxPeriodId = (int)clickedToolstripItem.Tag;

            // The wait operation blocks the main form with an indeterminate progress task while
            // the flags are set and the synchronous upload runs.
            WaitOperationManager.Instance.StartBlockingWaitOperation(Program.MainTCForm, WaitOperationTask.CreateIndeterminateTask("Validating all comments"), controller =>
            {
                // Every comment of the period is flagged before the upload starts, so the upload
                // is made after all of them are set.
                foreach (var groupComment in LoadedLibraries[taxPeriodId].commentItems)
                {
                    groupComment.CheckListValidated = true;
                }

                Integration.Server_AttemptSynchronousUpload();

            });
        }

        static void CommentItemapproveAllComments_Click(object sender, EventArgs e)
        {

            ToolStripMenuItem clickedToolstripItem = sender as ToolStripMenuItem;
            int taxPeriodId = (int)clickedToolstripItem.Tag;
            // The same flagging as the approve-and-save handler, but no upload is started here.
            foreach (var groupComment in LoadedLibraries[taxPeriodId].commentItems)
            {
                groupComment.CheckListValidated = true;
            }

        }

        /// <summary>
        /// Exports the system comment "Allow" address matrix of the grid to a spreadsheet. This is to be visually checked for bugs and compared 
        /// with the "master check sheet" to sanity check for correctness.
        /// </summary>
        static void CommentItemExportSysCommentAddresses_Click(object sender, EventArgs e)
        {
            // Here the menu item's Tag holds the grid itself, not a period id.
            var myGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
            var myRegistration = GetTaxPeriodDataByGrid(myGrid).GetGridLinkDefByGrid(myGrid);

            var cmntSystem = myRegistration.SystemComments;

            var systemTemplateInfoLookupDtos = new List<SystemTemplateInfoLookupDto>();

            Dictionary<string, string> grups = new Dictionary<string, string>();

            //if it's provisional: either CTC/RTC/Summary tables

            var templateCode = myRegistration.WindowName;
            var windowName = myRegistration.WindowName;
            // The window name becomes the prefix used to choose template group codes;
            // "ProvSummary" keeps its name as the prefix but also adds seven fixed group codes,
            // and any other name is used unchanged.
            switch (templateCode)
            {
                case "Recon":
                    templateCode = "RTL";
                    break;
                case "ProvCTC":
                    templateCode = "CTC";
                    break;
                case "ProvRTC":
                    templateCode = "RTC";
                    break;
                case "ProvSummary":
                                    grups.Add("PH_AA", "PH_AA");
                                    grups.Add("PH_BF", "PH_BF");
                                    grups.Add("PH_APB", "PH_APB");
                                    grups.Add("PH_ETP", "PH_ETP");
                                    grups.Add("PH_AA_R", "PH_AA_R");
                                    grups.Add("PH_BF_R", "PH_BF_R");
                                    grups.Add("PH_APB_R", "PH_APB_R");
                                    break;
            }

            // Every group code whose key starts with the prefix is added; Dictionary.Add throws if
            // the key is already in the dictionary.
            foreach (var KVP in TemplateGroupCodes)
            {
                if (KVP.Key.StartsWith(templateCode))
                    grups.Add(KVP.Key, KVP.Value);
            }

            // With no group codes there is nothing to test, so the user is told and no workbook is
            // opened or written.
            if (grups.Count == 0)
            {
                MessageBox.Show("No group codes for template " + templateCode + "(" + windowName + ")");
                return;
            }

            var allCols = new List<colKeyEntry>();
            foreach (var col in _ColumnCodeLookup)
            {
                if (col.ScreenCode.StartsWith(myRegistration.WindowName))
                {
                    var tmp = new colKeyEntry() { key = col.ColumnCode.ToString(), name=col.Description};
                allCols.Add(tmp);
                }
                    
            }

                var addressTable = myRegistration.addressTable;

            //ok now we have code in group codes and address table. We can construct all the lines for comment definitions.

            var columns = addressTable.Columns;
            // Builds the expected matrix: for each group code and address-table column, one
            // "(all)" entry plus entries for sequences 1 to 49, which makes 50 per pair; for
            // example, 7 group codes and 10 columns give 3,500 entries.
            foreach (var groupCode in grups.Keys)
            {
                foreach (var column in columns)
                {
                    var dictInfo = new SystemTemplateInfoLookupDto();
                    dictInfo.GroupCode = groupCode;
                    dictInfo.RowSequence = "(all)";
                    dictInfo.ColumnKey = column.ColumnKey;
                    dictInfo.Text = "x";
                    dictInfo.FlagData = SystemCommentFlags.None;
                    // Each later check overwrites the flags, so the gold-mine flags apply only
                    // when the column is also an income category and mining income; a gold-mine
                    // column that is not mining income gets IncomeCategory alone.
                    if (column.IsIncomeCategory)
                        dictInfo.FlagData = SystemCommentFlags.IncomeCategory;
                    if (column.IsIncomeCategory && column.IsMiningIncome)
                        dictInfo.FlagData = SystemCommentFlags.IncomeCategory | SystemCommentFlags.MineIncome;
                    if (column.IsIncomeCategory && column.IsMiningIncome && column.IsGoldMine)
                        dictInfo.FlagData = SystemCommentFlags.IncomeCategory | SystemCommentFlags.MineIncome | SystemCommentFlags.GoldMine;

                    systemTemplateInfoLookupDtos.Add(dictInfo);
                    for (int i = 1; i < 50; i++)
                    {
                        var dictInfo2 = new SystemTemplateInfoLookupDto();
                        dictInfo2.GroupCode = groupCode;

                        dictInfo2.RowSequence = i.ToString();
                        dictInfo2.ColumnKey = column.ColumnKey;
                        dictInfo2.Text = "x";
                        // The sequence entries copy the flags worked out for the "(all)" entry of
                        // the same column.
                        dictInfo2.FlagData = dictInfo.FlagData;
                        systemTemplateInfoLookupDtos.Add(dictInfo2);

                    }                        
                }                    
            }

            // An existing workbook is loaded so that sheets from other windows are kept; only this
            // window's sheet is removed and created again.
            var wb = new DevExpress.Spreadsheet.Workbook();
            if (System.IO.File.Exists(@"D:\temp\syscomments_matrix_check.xlsx"))
                wb.LoadDocument(@"D:\temp\syscomments_matrix_check.xlsx");

            if (wb.Worksheets.Contains(myRegistration.WindowName))
                wb.Worksheets.Remove(wb.Worksheets[myRegistration.WindowName]);

            var ws = wb.Worksheets.Add();
            ws.Name = myRegistration.WindowName;

            // Grid row r goes to sheet row r+2 and grid column c to sheet column c+1, which leaves
            // sheet column 0 for the row's group code.
            int startRow = 2;
            int startColumn = 1;

            var testsResults = new List<string>();

            // resultRow starts at 5 and goes up once per grid row, so the test lines begin below
            // the grid; for example, 10 grid rows fill sheet rows 2 to 11 and the results start at
            // row 15.
            int resultRow = 5;
            foreach (DataGridViewRow row in myGrid.Rows)
            {
                // A row tagged with a Row gets a green cell holding its group code when it has
                // one, and a red cell when it has none; rows without a Row tag get no marker.
                if (row.Tag != null)
                {
                    if (row.Tag is Row r)
                    {
                        if (r != null)
                        {
                            if (r.CalculationGroupCode != null)
                            {
                                ws[row.Index + startRow, 0].SetValueFromText(r.CalculationGroupCode);
                                ws[row.Index + startRow, 0].Fill.BackgroundColor = Color.Green;
                            }
                            else
                            {
                                ws[row.Index + startRow, 0].Fill.BackgroundColor = Color.Red;
                            }
                        }
                        else
                        {
                            ws[row.Index + startRow, 0].Fill.BackgroundColor = Color.Red;
                        }
                    }
                }


                // The first grid cell's text is written to the sheet first; the cell loop below
                // may overwrite it if that cell is tagged.
                if (row.Cells[0].Value != null)
                {
                    ws[row.Index + startRow, startColumn].SetValueFromText(row.Cells[0].Value.ToString());
                }

                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Tag != null)
                    {
                        if (cell.Tag is CellTag ctag)
                        {
                            if (ctag != null)
                            {
                                // Input and valid cells only copy their displayed value.
                                if ((ctag.CellType == CellType.Input || ctag.CellType == CellType.CellValid) && cell.Value != null)
                                {
                                    ws[row.Index + startRow, cell.ColumnIndex + startColumn].SetValueFromText(cell.Value.ToString());
                                }

                                // A calculated cell's value is replaced by its check result, such
                                // as "(all) = OK ; (seq:3) = FAIL", shown in red when any part
                                // fails.
                                if (ctag.CellType == CellType.Calculated)
                                {
                                    //check if allowed.
                                    var testingRow = row.Tag as Row;
                                    if (testingRow != null && addressTable.GetColumnByXY(cell.RowIndex, cell.ColumnIndex) is CellAddressingUtils.CellAddressBox testingColumn)
                                    {
                                        String rowSeqNumTest = "(all)";
                                        string resultString = "";

                                        // The "(all)" check looks for an entry matching the row's
                                        // group code and the column key of the cell's address box.
                                        var containsAll = systemTemplateInfoLookupDtos.FirstOrDefault(x=> testingRow.CalculationGroupCode == x.GroupCode && x.RowSequence == rowSeqNumTest && x.ColumnKey == testingColumn.ColumnKey);
                                        if (containsAll != null)
                                        {
                                            resultString = "(all) = OK";
                                            testsResults.Add(testingRow.CalculationGroupCode + " with column " + testingColumn.ColumnName + " for all seq no> Result PASSED");
                                        }
                                        else
                                        {
                                            resultString = "(all) = FAIL";
                                            testsResults.Add(testingRow.CalculationGroupCode + " with column " + testingColumn.ColumnName + " for all seq no> Result FAILED");
                                        }

                                        // The sequence check runs only when the row has a
                                        // calculation item sequence, and only sequences 1 to 49
                                        // exist in the matrix, so a sequence such as 50 always
                                        // fails.
                                        if (testingRow.CalculationItemSequence.HasValue)
                                        {
                                            rowSeqNumTest = testingRow.CalculationItemSequence.ToString();
                                            var forRowSeqNum = systemTemplateInfoLookupDtos.FirstOrDefault(x => testingRow.CalculationGroupCode == x.GroupCode && x.RowSequence == rowSeqNumTest && x.ColumnKey == testingColumn.ColumnKey);
                                            resultString += " ; ";
                                            if (forRowSeqNum != null)
                                            {
                                                resultString += "(seq:" + rowSeqNumTest + ") = OK";
                                                testsResults.Add(testingRow.CalculationGroupCode + " with column " + testingColumn.ColumnName + " for seq no:" + rowSeqNumTest + "> Result PASSED");
                                            }
                                            else
                                            {
                                                resultString += "(seq:" + rowSeqNumTest + ") = FAIL";
                                                testsResults.Add(testingRow.CalculationGroupCode + " with column " + testingColumn.ColumnName + " for seq no:" + rowSeqNumTest + "> Result FAILED");
                                            }
                                        }

                                        if (resultString.Contains("FAIL"))
                                        {
                                            ws[row.Index + startRow, cell.ColumnIndex + startColumn].Font.Color = Color.Red;
                                        }
                                        
                                        ws[row.Index + startRow, cell.ColumnIndex + startColumn].SetValueFromText(resultString);
                                    }
                                }
                            }
                        }

                        // Every cell with a CellTag takes the grid cell's back color, whatever its
                        // type.
                        ws[row.Index + startRow, cell.ColumnIndex + startColumn].Fill.BackgroundColor = cell.Style.BackColor;
                    }
                }

                resultRow++;
            }

            // The results follow one per sheet row in column 1, in the order they were found.
            foreach (var testsResult in testsResults)
            {
                ws[resultRow++, 1].SetValueFromText(testsResult);
            }


            // Columns and rows are fitted over the used range before saving.
            ws.Columns.AutoFit(0, ws.GetUsedRange().ColumnCount);
            ws.Rows.AutoFit(0, ws.GetUsedRange().RowCount);

            // The workbook is saved to the same fixed path it was loaded from, and the user is
            // told when it is done.
            wb.SaveDocument(@"D:\temp\syscomments_matrix_check.xlsx");

            MessageBox.Show("Done");

        }


        /// <summary>
        /// Copies every cell that has a value into a worksheet named after the window, with the
        /// cell's back color, and fills red each cell whose CellTag has no ItemID; sheets from
        /// other windows in the workbook are kept.
        /// </summary>
        static void CommentItemExportNoIDAddresses_Click(object sender, EventArgs e)
        {
            var myGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
            var myRegistration = GetTaxPeriodDataByGrid(myGrid).GetGridLinkDefByGrid(myGrid);

            var wb = new DevExpress.Spreadsheet.Workbook();
            if (System.IO.File.Exists(@"D:\temp\matrix_checkIDs.xlsx"))
                wb.LoadDocument(@"D:\temp\matrix_checkIDs.xlsx");

            if (wb.Worksheets.Contains(myRegistration.WindowName))
                wb.Worksheets.Remove(wb.Worksheets[myRegistration.WindowName]);

            var ws = wb.Worksheets.Add();
            ws.Name = myRegistration.WindowName;

            int startRow = 2;
            int startColumn = 1;
            // Cells with a null value are skipped completely, so a tagged empty cell with no
            // ItemID is not marked.
            foreach (DataGridViewRow row in myGrid.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Value != null)
                    {
                        // The back color is set before the ID check, so a missing ItemID turns the
                        // fill red.
                        ws[row.Index + startRow, cell.ColumnIndex + startColumn].Fill.BackgroundColor = cell.Style.BackColor;

                        ws[row.Index + startRow, cell.ColumnIndex + startColumn].SetValueFromText(cell.Value.ToString());

                        if (cell.Tag != null)
                        {
                            if (cell.Tag is CellTag ctag)
                            {
                                if (ctag != null)
                                {
                                    long? id = ctag.ItemID;
                                    if (!id.HasValue)
                                    {
                                        ws[row.Index + startRow, cell.ColumnIndex + startColumn].Fill.BackgroundColor = System.Drawing.Color.Red;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The sheet is fitted to its used range and saved over the same path, then the user is
            // told when it is done.
            ws.Columns.AutoFit(0, ws.GetUsedRange().ColumnCount);
            ws.Rows.AutoFit(0, ws.GetUsedRange().RowCount);

            wb.SaveDocument(@"D:\temp\matrix_checkIDs.xlsx");

            MessageBox.Show("Done");
        }

        #endregion
    }
}
#pragma warning restore CA1416
