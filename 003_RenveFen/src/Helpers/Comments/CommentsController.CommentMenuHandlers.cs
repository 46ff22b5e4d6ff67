/*
 * Context-menu handlers and a focus hook for the comment feature on template grids. The five menu
 * handlers do the following: mark every comment item of a loaded library as validated, export a
 * grid to a workbook that checks system-comment coverage, export a grid to a workbook that flags
 * cells without item IDs, add a system comment for the selected cell through a dialog, and show
 * the address details of the selected cell. Each grid handler takes the grid from the menu item's
 * Tag and resolves its period definition with GetTaxPeriodDataByGrid. It then gets the grid's
 * registration with GetGridLinkDefByGrid, which supplies the window name and the address table
 * used to look up cells by grid position. The static lookups LoadedLibraries, TemplateGroupCodes,
 * ColumnCodeLookup and SystemTemplateCommentsTextLookup are read or changed in place.
 * ActivateControl records the active grid per period, or routes workbook controls to workbook
 * focus.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Meta;
using RenveFen.Forms.Comments;
using RenveFen.Framework;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Logic.Base;
using RenveFen.Orchestration;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Models.Enums;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Comments.CellAddressingUtils;

namespace RenveFen.Helpers.Comments
{
    public static partial class CommentsController
    {

        /// <summary>
        /// Marks every comment item of one loaded library as validated. Nothing is saved or redrawn
        /// here, so the change stays in memory until other code persists it.
        /// </summary>
        [Traced(traceLevel: TraceLevel.Debug)]
        private static void CommentItemapproveAllComments_Click(object sender, EventArgs e)
        {
            int key;
            
            // The menu item's Tag must hold a boxed int that is a key of LoadedLibraries. A
            // different Tag type fails the cast, and an absent key fails the lookup.
            key = (int)(sender as ToolStripMenuItem).Tag;
            foreach (CommentItemDto commentItem in LoadedLibraries[key].commentItems)
            {
                commentItem.CheckListValidated = true;
            }

        }

        /// <summary>
        /// Builds the set of system-comment entries expected for this window, then writes the grid
        /// into a worksheet. In that sheet each income value cell is replaced by a pass or fail
        /// result for whether a matching expected entry exists. The handler also writes one result
        /// line per check below the grid.
        /// </summary>
        [Traced(traceLevel: TraceLevel.Debug)]
        private static void CommentItemExportSysCommentAddresses_Click(object sender, EventArgs e)
        {
            OneClickEditSpanningDataGridView selGrid;
            CommentsController.PeriodPoolDefinition tpd;
            GridRegistationDef gr;

            List<SystemTemplateInfoLookupDto> sytDiag = new List<SystemTemplateInfoLookupDto>();

            Dictionary<string,string> groupCodes = new Dictionary<string,string>();

            String tempDiag = "", tempDiagGC = "";

            selGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
            tpd = GetTaxPeriodDataByGrid(selGrid);
            gr = tpd.GetGridLinkDefByGrid(selGrid);
            List<SystemTemplateInfoLookupDto> test = gr.SystemComments;

            // tempDiag becomes the prefix used to pick group codes, while tempDiagGC keeps the
            // unmapped window name for the error message.
            tempDiag = gr.WindowName;

            tempDiagGC = gr.WindowName;

            // Three window names map to short prefixes. ProvSummary adds four fixed codes and
            // keeps its own name as the prefix. Any other window name is used unchanged as the
            // prefix.
            switch (tempDiag)
            {
                case "Recon":
                    tempDiag = "RTL";
                    break;
                case "ProvCTC":
                    tempDiag = "CTC";
                    break;
                case "ProvRTC":
                    tempDiag = "RTC";
                    break;
                case "ProvSummary":
                    groupCodes.Add("PH_AA", "PH_AA");
                    groupCodes.Add("PH_BF","PH_BF");
                    groupCodes.Add("PH_APB", "PH_APB");
                    groupCodes.Add("PH_ETP", "PH_ETP");
                    break;
            }

            // Adds every template group code whose key starts with the prefix. Dictionary.Add
            // throws if a key is already present.
            foreach (KeyValuePair<string, string> gtKVP in TemplateGroupCodes)
            {
                if (gtKVP.Key.StartsWith(tempDiag))
                {
                    groupCodes.Add(gtKVP.Key, gtKVP.Value);
                }
            }

            // With no group codes there is nothing to test against, so the user is told which
            // prefix and window failed and no workbook is touched.
            if(groupCodes.Count==0)
            {
                MessageBox.Show("No group codes for template "+tempDiag+"("+tempDiagGC+")");
                return;
            }

            List<colKeyEntry> colkeys = new List<colKeyEntry>();
            foreach (SystemTemplateColumnLookupDto newLU in ColumnCodeLookup)
            {
                if (newLU.ScreenCode.StartsWith(gr.WindowName))
                {
                    colKeyEntry newColKey = new colKeyEntry()
                    {
                        key = newLU.ColumnCode.ToString(),
                        name = newLU.Description
                    };
                    colkeys.Add(newColKey);
                }
            }

            // For each group code and each address-table column, one "(all)" entry is generated
            // plus entries for sequences 1 through 49. For example, 4 group codes and 10 columns
            // give 4 × 10 × 50 = 2000 entries.
            List<CellAddressBox> abTable = gr.addressTable.Columns;
            foreach (String useGroupCode in groupCodes.Keys) {

              
                foreach(CellAddressBox cb in abTable)
                {

                    SystemTemplateInfoLookupDto newDiag = new SystemTemplateInfoLookupDto();
                    newDiag.GroupCode = useGroupCode;
                    newDiag.RowSequence = "(all)";
                    newDiag.ColumnKey = cb.ColumnKey;
                    newDiag.Text = "x";
                    newDiag.FlagData = 0;
                    // Each later check overwrites the earlier value, so the flags are the longest
                    // run of true values in the order income category, mining, gold mine. A column
                    // with mining set but income category clear gets no flags.
                    if ((cb.IsIncomeCategory))
                        newDiag.FlagData = SystemCommentFlags.IsIncomeCategory; // the bits mean "for income category", "for mining income", "is for gold mine?"
                    if ((cb.IsIncomeCategory && cb.IsMiningIncome))
                        newDiag.FlagData = SystemCommentFlags.IsIncomeCategory | SystemCommentFlags.IsMiningIncome ;
                    if ((cb.IsIncomeCategory && cb.IsMiningIncome && cb.IsGoldMine))
                        newDiag.FlagData = SystemCommentFlags.IsIncomeCategory | SystemCommentFlags.IsMiningIncome | SystemCommentFlags.IsGoldMine;
                    sytDiag.Add(newDiag);

                    for (int rowLook = 1; rowLook<50; rowLook++)
                    {
                        SystemTemplateInfoLookupDto newDiagSeq = new SystemTemplateInfoLookupDto();
                        newDiagSeq.GroupCode = useGroupCode;
                        newDiagSeq.RowSequence = rowLook.ToString();
                        newDiagSeq.ColumnKey = cb.ColumnKey;
                        newDiagSeq.Text = "x";
                        // Sequence entries copy the flags of their "(all)" entry, so all 50
                        // entries for a column carry the same flags.
                        newDiagSeq.FlagData = newDiag.FlagData;
                        sytDiag.Add(newDiagSeq);
                    }
                }

            }

            // An existing workbook file is loaded so sheets written for other windows survive.
            // Only this window's sheet is removed and recreated, so each run replaces just that
            // sheet.
            DevExpress.Spreadsheet.Workbook wb = new DevExpress.Spreadsheet.Workbook();
            if (System.IO.File.Exists(@"D:\temp\syscomments_matrix_check.xlsx")) {
                wb.LoadDocument(@"D:\temp\syscomments_matrix_check.xlsx");
            }
            if (wb.Worksheets.Contains(gr.WindowName))
            {
                wb.Worksheets.Remove(wb.Worksheets[gr.WindowName]);
            }
            // The old sheet is removed before the new one is named, so the name does not clash
            // with an existing sheet.
            DevExpress.Spreadsheet.Worksheet sht = wb.Worksheets.Add();
            sht.Name = gr.WindowName;

            // Worksheet indexes are zero-based. Grid row i goes to sheet row i + 2 and grid column
            // j to sheet column j + 1, leaving sheet column 0 for the row's group code. For
            // example, grid cell (0,0) lands at sheet cell (2,1).
            int col;
            int row;
            row = 2;
            col = 1;

            List<string> newFails = new List<string>();

            // testLineOut grows by one per grid row. With N grid rows the grid occupies sheet rows
            // 2 to N + 1, and the result lines start at row N + 5, leaving a three-row gap.
            int testLineOut;
            testLineOut = 5;

            foreach (DataGridViewRow colTest in selGrid.Rows)
            {

                // Column 0 shows the row's calculation group code on green when the row Tag is a
                // Row that has one, and red when that code is null.
                if (colTest.Tag != null)
                {
                    if(colTest.Tag is RenveFen.Data.Grid.Row xmlCheckas)
                    {
                        if (xmlCheckas != null)
                        {
                            if(xmlCheckas.CalculationGroupCode != null)
                            {
                                sht[(colTest.Index + row), 0].SetValueFromText(xmlCheckas.CalculationGroupCode);
                                sht[(colTest.Index + row), 0].Fill.BackgroundColor = System.Drawing.Color.Green;
                            }
                            else
                            {
                                sht[(colTest.Index + row), 0].Fill.BackgroundColor = System.Drawing.Color.Red;
                            }
                        }
                        else
                        {
                            sht[(colTest.Index + row), 0].Fill.BackgroundColor = System.Drawing.Color.Red;
                        }
                    }

                }

                // The first cell's value goes to sheet column 1. Cells in grid column 0 that are
                // titles write to the same sheet cell again in the loop below.
                if (colTest.Cells[0].Value != null)
                    sht[(colTest.Index + row), col].SetValueFromText(colTest.Cells[0].Value.ToString());
                foreach (DataGridViewCell placonfigTest in colTest.Cells)
                {

                    // Only cells with a Tag are written. Any tagged cell, of any Tag type, gets
                    // its grid background copied at the end of this block.
                    if(placonfigTest.Tag != null)
                    {
                        if (placonfigTest.Tag is CellTag xmlCheck)
                        {
                            if (xmlCheck != null)
                            {
                                // Title cells keep their text so the sheet stays readable. Income
                                // value cells get a result text in place of their value.
                                if(xmlCheck.CellType == CellType.IncomeValueTitle
                                    || xmlCheck.CellType == CellType.TitleHeader )
                                {
                                    sht[(colTest.Index + row), placonfigTest.ColumnIndex + col].SetValueFromText(placonfigTest.Value.ToString());
                                }
                                if (xmlCheck.CellType == CellType.IncomeValue)
                                {
                                    // The row must carry a Row Tag for its group code and
                                    // sequence, and the cell position must resolve to an address
                                    // column for its column key.
                                    Row selectitem = colTest.Tag as Row;
                                    // The lookup uses the cell's grid position. Cells whose
                                    // position has no column entry are not checked.
                                    if (selectitem != null && gr.addressTable.GetColumnByXY(placonfigTest.RowIndex, placonfigTest.ColumnIndex) is CellAddressBox testit)
                                    {

                                        // The "(all)" entry for this group code and column is
                                        // checked first, then the row's own sequence if it has
                                        // one. For example, a row with sequence 60 yields "(all) =
                                        // OK ; (seq:60) = FAIL", because only sequences 1 to 49
                                        // were generated.
                                        string rowSeqNumTest = "(all)";
                                        String stringToPostResult = "";
                                    SystemTemplateInfoLookupDto bnew = sytDiag.FirstOrDefault(x => x.GroupCode == selectitem.CalculationGroupCode && x.ColumnKey == testit.ColumnKey && x.RowSequence == rowSeqNumTest.ToString());
                                        if (bnew != null)
                                        {
                                            stringToPostResult = "(all) = OK";
                                            // newFails collects every check, passed or failed, and
                                            // each one is written as a line below the grid.
                                            newFails.Add(selectitem.CalculationGroupCode + " with column " + testit.ColumnName + " for all seq no> Result PASSED");
                                        }
                                        else
                                        {
                                            stringToPostResult = "(all) = FAIL";
                                            newFails.Add(selectitem.CalculationGroupCode + " with column " + testit.ColumnName + " for all seq no> Result FAILED");
                                        }

                                        if(selectitem.CalculationItemSequence != null)
                                    {
                                            rowSeqNumTest = selectitem.CalculationItemSequence.ToString();
                                            SystemTemplateInfoLookupDto negtest = sytDiag.FirstOrDefault(x => x.GroupCode == selectitem.CalculationGroupCode && x.ColumnKey == testit.ColumnKey && x.RowSequence == rowSeqNumTest.ToString()); 
                                            stringToPostResult = stringToPostResult + " ; ";
                                            if (negtest != null)
                                            {
                                              
                                                stringToPostResult = stringToPostResult + "(seq:" + rowSeqNumTest + ") = OK";
                                                newFails.Add(selectitem.CalculationGroupCode + " with column " + testit.ColumnName + " for seq no:"+rowSeqNumTest+"> Result PASSED");
                                            }
                                            else
                                            {
                                                stringToPostResult = stringToPostResult + "(seq:" + rowSeqNumTest + ") = FAIL";
                                                newFails.Add(selectitem.CalculationGroupCode + " with column " + testit.ColumnName + " for seq no:" + rowSeqNumTest + "> Result FAILED");
                                            }
                                            
                                        }

                                        // Any FAIL in the combined text turns the cell font red,
                                        // so a partial pass is still highlighted.
                                        if (stringToPostResult.Contains("FAIL"))
                                            sht[(colTest.Index + row), placonfigTest.ColumnIndex + col].Font.Color = System.Drawing.Color.Red;
                                        sht[(colTest.Index + row), placonfigTest.ColumnIndex + col].SetValueFromText(stringToPostResult);
                                    }
                                }
                            }

                        }

                        sht[(colTest.Index + row), placonfigTest.ColumnIndex + col].Fill.BackgroundColor = placonfigTest.Style.BackColor;
                    }

                    

                }
                testLineOut++;
            }
            foreach(String sAE in newFails)
            {
                sht[(testLineOut++), 1].SetValueFromText(sAE);
            }
            // Columns and rows are auto-fitted over the used range before saving. Saving
            // overwrites the workbook file, which holds every window's sheet.
            sht.Columns.AutoFit(0, sht.GetUsedRange().ColumnCount);
            sht.Rows.AutoFit(0, sht.GetUsedRange().RowCount);
             wb.SaveDocument(@"D:\temp\syscomments_matrix_check.xlsx");


            MessageBox.Show("Done");


        }


        /// <summary>
        /// Writes every non-empty grid cell, with its background, into a sheet named after the
        /// window. Cells whose CellTag has no ItemID are filled red. Cells with a null Value are
        /// skipped even if tagged, so they are never flagged.
        /// </summary>
        [Traced(traceLevel: TraceLevel.Debug)]
        private static void CommentItemExportNoIDAddresses_Click(object sender, EventArgs e)
        {
            OneClickEditSpanningDataGridView selGrid;
            CommentsController.PeriodPoolDefinition tpd;
            GridRegistationDef gr;

            selGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
            tpd = GetTaxPeriodDataByGrid(selGrid);
            gr = tpd.GetGridLinkDefByGrid(selGrid);

            // The same load, replace-sheet and save pattern as the coverage export is used, on its
            // own workbook file, so each window keeps one current sheet.
            DevExpress.Spreadsheet.Workbook wb = new DevExpress.Spreadsheet.Workbook();
            if (System.IO.File.Exists(@"D:\temp\matrix_checkIDs.xlsx"))
            {
                wb.LoadDocument(@"D:\temp\matrix_checkIDs.xlsx");
            }
            if (wb.Worksheets.Contains(gr.WindowName))
            {
                wb.Worksheets.Remove(wb.Worksheets[gr.WindowName]);
            }
            DevExpress.Spreadsheet.Worksheet sht = wb.Worksheets.Add();
            sht.Name = gr.WindowName;

            int col;
            int row;
            // Uses the same offsets as the coverage export: grid row i goes to sheet row i + 2 and
            // grid column j to sheet column j + 1.
            row = 2;
            col = 1;
            
            foreach (DataGridViewRow colTest in selGrid.Rows)
            {
                foreach (DataGridViewCell tCell in colTest.Cells)
                {
                    if (tCell.Value != null)
                    {
                        sht[(colTest.Index + row), tCell.ColumnIndex + col].Fill.BackgroundColor = tCell.Style.BackColor;
                        sht[(colTest.Index + row), tCell.ColumnIndex + col].SetValueFromText(tCell.Value.ToString());

                        if (tCell.Tag != null)
                        {
                            if (tCell.Tag is CellTag xmlCheck)
                            {
                                if(xmlCheck != null)
                                {
                                    // The red fill is set after the grid background is copied, so
                                    // it replaces that color for cells missing an ItemID.
                                    long? nu = xmlCheck.ItemID;
                                    if (!nu.HasValue)
                                    {
                                        sht[(colTest.Index + row), tCell.ColumnIndex + col].Fill.BackgroundColor = System.Drawing.Color.Red;
                                    }
                                }
                            }

                        }

                    }
                }
            }
            sht.Columns.AutoFit(0, sht.GetUsedRange().ColumnCount);
            sht.Rows.AutoFit(0, sht.GetUsedRange().RowCount);
            wb.SaveDocument(@"D:\temp\matrix_checkIDs.xlsx");


            MessageBox.Show("Done");
        }

        /// <summary>
        /// Opens a dialog to add one system comment for the first selected cell. If the user enters
        /// text, the comment is stored, saved and reloaded, and the grid's comments are rebuilt and
        /// shown. At least one cell must be selected, because SelectedCells[0] is read before any
        /// check.
        /// </summary>
        [Traced(traceLevel: TraceLevel.Debug)]
        private static void CommentItemdebugNewSysComment_Click(object sender, EventArgs e)
        {
            OneClickEditSpanningDataGridView selGrid;
            CommentsController.PeriodPoolDefinition tpd;

            CellAddressBox ctTest;

            GridRegistationDef gr;
            CellAddressBox testit;
            Row selectitem;
            string rowSeqNum;
            AddSystemCommentToGrid aa;
            string resultText;
            String txtFlags;
            SystemCommentFlags selFlags;
            string RowSequence;

            String sColKey;
            string sColGroupKey;

            selGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
            tpd = GetTaxPeriodDataByGrid(selGrid);

            // ctTest supplies the group code, column key and column group key passed to the dialog
            // and used in the saved entry.
            ctTest = GetTriangleNames(selGrid.Rows[selGrid.SelectedCells[0].RowIndex].Cells[selGrid.SelectedCells[0].ColumnIndex]);

            gr = tpd.GetGridLinkDefByGrid(selGrid);
            // testit is found by grid position in the address table and supplies only the income,
            // mining and gold flags.
            testit = gr.addressTable.GetColumnByXY(selGrid.SelectedCells[0].RowIndex, selGrid.SelectedCells[0].ColumnIndex);




            // Both lookups must succeed: without testit there are no flags, and without ctTest
            // there is no address to attach the comment to.
            if (testit == null)
            {
                MessageBox.Show("Issue with column key anchor, there is none");
                return; // anchor column (col key) doesn't exist.
            }
            if (ctTest == null)
            {
                MessageBox.Show("No address is listed for the selected cell");
                return;
            }

            selectitem = selGrid.Rows[selGrid.SelectedCells[0].RowIndex].Tag as Row;
            // The default sequence "(all)" applies the comment to every row of the group. It is
            // replaced by the row's own sequence when the row Tag is a Row that has one.
            rowSeqNum = "(all)";
            if (selectitem != null && selectitem.CalculationItemSequence !=null)
            {
                rowSeqNum = selectitem.CalculationItemSequence.ToString();
            }

            aa = new AddSystemCommentToGrid();

            // Each later true flag replaces selFlags with the cumulative set, while txtFlags only
            // appends its own label. For example, only IsGoldMine true gives txtFlags "Gold" but
            // all three flags. Mining and gold give "Mining, Gold".
            txtFlags = "";
            selFlags = 0;
            if(testit.IsIncomeCategory) {
                txtFlags = txtFlags + "Income Category, ";
                selFlags = SystemCommentFlags.IsIncomeCategory;
            }
            if (testit.IsMiningIncome)
            {
                txtFlags = txtFlags + "Mining, ";
                selFlags = SystemCommentFlags.IsIncomeCategory | SystemCommentFlags.IsMiningIncome;
            }
            if (testit.IsGoldMine)
            {
                txtFlags = txtFlags + "Gold";
                selFlags = SystemCommentFlags.IsIncomeCategory | SystemCommentFlags.IsMiningIncome | SystemCommentFlags.IsGoldMine;
            }
            if (txtFlags.Length == 0)
                txtFlags = "(none)";
            // The dialog receives the current values and may change the column key, column group
            // key, sequence and flags. The values read back after the modal ShowDialog, not the
            // ones passed in, go into the saved entry.
            aa.Init(gr.WindowName, ctTest.GroupCode, ctTest.ColumnKey, ctTest.ColumnGroupKey, txtFlags, rowSeqNum, selFlags);
            aa.ShowDialog(selGrid.Parent);

             resultText = aa.resultText;
            RowSequence = aa.RowSequence;

            sColKey = aa.selectedColKey;
            sColGroupKey = aa.selectedColGroupKey;

            // An empty result text means nothing is stored. Screen code and group code always come
            // from the grid and cell, not from the dialog.
            if (resultText.Length>0)
            {
                    SystemTemplateInfoLookupDto newText = new SystemTemplateInfoLookupDto();
                    newText.ScreenCode = gr.WindowName;
                    newText.GroupCode = ctTest.GroupCode;
                    newText.FlagData = aa.selFlags;
                    newText.ColumnKey = sColKey;
                    newText.ColumnGroupKey = sColGroupKey;
                    newText.RowSequence = RowSequence; 
                    newText.Text = resultText;
                    SystemTemplateCommentsTextLookup.Add(newText);

                // The lookup is saved, then reloaded before BuildSystemComments runs for this
                // grid. The period's UIs are then rebound and the grid invalidated, so it repaints
                // with the new comment.
                SaveSystemTemplateCommentsTextLookup();
                LoadSystemTemplateCommentsTextLookup();
                gr.BuildSystemComments();

                RebindUIsForPeriod(tpd.TaxPeriodId);

                gr.ScreenGrid.Invalidate();
                }



        }


        /// <summary>
        /// Shows the address details of the first selected cell in a message box. When the cell has
        /// no address, the message shows only its cell type, if the Tag is a CellTag.
        /// </summary>
        [Traced(traceLevel: TraceLevel.Debug)]
        private static void CommentItemdebug_Click(object sender, EventArgs e)
        {
            OneClickEditSpanningDataGridView selGrid;
            CommentsController.PeriodPoolDefinition tpd;

            DataGridViewCell ctrl;

            selGrid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
            tpd = GetTaxPeriodDataByGrid(selGrid);
            ctrl = selGrid.Rows[selGrid.SelectedCells[0].RowIndex].Cells[selGrid.SelectedCells[0].ColumnIndex];
            CellAddressBox ctTest;
            ctTest = GetTriangleNames(ctrl);
            CellAddressBox testit;
            GridRegistationDef gr =  tpd.GetGridLinkDefByGrid(selGrid);
            testit = gr.addressTable.GetColumnByXY(selGrid.SelectedCells[0].RowIndex, selGrid.SelectedCells[0].ColumnIndex);
            if (ctTest == null)
            {
                string msg = "No address is listed for the selected cell \n";

                if (ctrl.Tag != null)
                {
                    CellTag gt = ctrl.Tag as CellTag;
                    if (gt!=null) {
                        msg = msg + "Cell Type = " + gt.CellType;
                    }

                }

                MessageBox.Show(msg);

                return; 
            }


            // The text is built in sections: period, column group and key, section, item group,
            // name and key, row group code and metadata.
            String tst = "Tax Period ID = "+ tpd.TaxPeriodId + "\n\n";
            tst = tst + "Column Group = " + ctTest.ColumnGroup + "\n";
            tst = tst + "Column key = " + ctTest.ColumnKey + "\n\n";

            tst = tst + "Section key = " + ctTest.Section + "\n\n";

            tst = tst + "Item Group = " + ctTest.GroupName + "\n";
            tst = tst + "Item Name = " + ctTest.ItemName + "\n";
            tst = tst + "Item Key = " + ctTest.ItemKey + "\n\n";

            tst = tst + "Row Group Code = " + ctTest.GroupCode + "\n";
            tst = tst + "Meta Data = " + ctTest.CellMetaData + "\n";



            // The row's CalculationItem is added only when the row Tag is a Row, and the cell type
            // and ItemID only when the cell Tag is a CellTag.
            if (ctrl.OwningRow.Tag != null)
            {
                Row ctrow = ctrl.OwningRow.Tag as Row;
                if(ctrow!=null)
                {
                    tst = tst + "Row Item ID = " + ctrow.CalculationItem;
                    tst = tst + "\n";
                }
            }

            if (ctrl.Tag != null)
            {
                CellTag gt = ctrl.Tag as CellTag;
                if (gt != null)
                {
                    tst = tst + "Cell Type = " + gt.CellType + "\n";
                    tst = tst + "Cell Item ID = " + gt.ItemID + "\n";
                }

            }

            MessageBox.Show(tst);
        }
    

        /// <summary>
        /// Called when a control gains focus. A registered host control makes the first grid in its
        /// list the active grid for that grid's period, overwriting any earlier entry for that
        /// period, and then focuses the grid. A WorkbookControl goes to workbook focus, and any
        /// other control is ignored.
        /// </summary>
        [Traced(traceLevel: TraceLevel.Debug)]
        public static void ActivateControl(Control control)
        {
            if (HostTemplateControls.ContainsKey(control))
            {
                // This is keyed off the active template grid. Multiple grids can exist without causing problems
                OneClickEditSpanningDataGridView commentGrid = HostTemplateControls[control][0];
                var tpd = GetTaxPeriodDataByGrid(commentGrid);
                ActiveUiGrid[tpd.TaxPeriodId] = commentGrid;
                SetFocusedGrid(commentGrid, control);
            }
            else if (control is WorkbookControl workbookControl)
            {
                SetFocusedWorkbook(workbookControl);
            }
        }        

    }

}
