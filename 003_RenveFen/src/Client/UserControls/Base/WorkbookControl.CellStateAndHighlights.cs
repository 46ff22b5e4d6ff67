/*
 * Menu handlers for importing, re-filtering and deleting a trial balance and for managing reports,
 * plus the bookkeeping behind cell highlights. The trial-balance handlers save pending changes,
 * pass the data to dialogs and a wizard, then ask Program to refresh the calculation. Each handler
 * reports failures through Program.HandleError at Medium severity. GetCellState and SetCellState
 * capture and put back a cell's fill and borders. AddHighlight records each highlighted cell once
 * in _highlights, with its tooltip text in _highlightTips under the same HighlightObjectData key,
 * and DoMappedCountForCells fills MappedCellCounts, which GetMappedCellCounts reads by sheet and
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Workbook;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Utilities;
using Color = SpreadsheetGear.Drawing.Color;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
#pragma warning disable IDE1006 // naming rule violation: does not begin with upper case letter
        private void tbImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try       
            {
                // Pending workbook changes are saved before anything is imported.
                SaveAndUpdateValues();
                if (ofdTB.ShowDialog(this) != DialogResult.OK) return;
                // The chosen file is opened as a SpreadsheetGear workbook; a workbook with no
                // sheets ends the import without a message.
                var wbTrialBalance = Factory.GetWorkbook(ofdTB.FileName);
                if (wbTrialBalance.Sheets.Count == 0) return;
                var sheets = wbTrialBalance.Sheets.Cast<ISheet>().Select(s => s.Name).ToList();
                // With several sheets the user picks one and every other sheet is deleted from the
                // loaded copy, so only the chosen sheet goes on; cancelling the picker ends the
                // import, and a single sheet is used as it is.
                if (sheets.Count > 1)
                {
                    var dlgSheets = new ListSelector { Text = @"Select Worksheet", Items = sheets};
                    if (dlgSheets.ShowDialog(this) != DialogResult.OK) return;
                    sheets.Remove(dlgSheets.SelectedItems[0]);
                    foreach (var sheet in sheets)
                    {
                        wbTrialBalance.Sheets[sheet].Delete();
                    }
                }
                // The reduced workbook is turned into .xlsx bytes, and the same bytes go to both
                // the duplicates dialog and the wizard.
                var fileBytes = wbTrialBalance.SaveToMemory(FileFormat.OpenXMLWorkbook);
                // The second save runs while the view's lock is held, and the lock is released
                // straight after it.
                wbMain.GetLock();
                SaveAndUpdateValues();
                wbMain.ReleaseLock();

                var duplicatesChecked = false;
                var dlg = new TrialBalanceDuplicates(CurrentCompanyId, CalculationType, CalculationID, fileBytes);
                // The duplicates dialog is shown only when MaybeShow returns true; cancelling it
                // ends the import, and accepting it sets duplicatesChecked.
                if(dlg.MaybeShow())
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) return;
                    duplicatesChecked = true;
                }

                var trialBalanceWizard = new TrialBalanceWizard(ThisCompany, CalculationType, CalculationID, "RenveFen_TB_ColumnFilter", "RenveFen_TB", fileBytes);                
                // Cancelling the wizard ends the import only when no duplicates dialog was
                // accepted; once duplicates were handled, the view and the calculation are
                // refreshed even if the wizard is cancelled.
                if (trialBalanceWizard.ShowDialog(this) != DialogResult.OK && duplicatesChecked==false)
                {
                    return;
                }      
                // This view is reloaded first, then Program refreshes the calculation identified
                // by its type and id.
                DoRefresh();
                Program.DoCalculationRefresh(CalculationType, CalculationID);
            }
            catch(Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void tbReFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try      
            {
                SaveAndUpdateValues();
                // The wizard runs again with null in place of file bytes, so no new file is read;
                // only an accepted wizard leads to the calculation refresh, and this view is not
                // reloaded here.
                var trialBalanceWizard = new TrialBalanceWizard(ThisCompany, CalculationType, CalculationID, "RenveFen_TB_ColumnFilter", "RenveFen_TB", null);
                if (trialBalanceWizard.ShowDialog(this) != DialogResult.OK) return;
                Program.DoCalculationRefresh(CalculationType, CalculationID);
            }
            catch(Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void tbDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try       
            {
                // Only an explicit Yes goes on; No, Cancel or closing the box changes nothing.
                if (XtraMessageBox.Show(this, "This option will DELETE the current trial balance data and the two worksheets from the workbook. Are you sure that you want to do this?",
                        "Delete Trial Balance", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button3) != DialogResult.Yes) return;
                var dictionary = new Dictionary<string, object>
                {
                    {
                        "CalculationType",
                        CalculationType
                    },
                    {
                        "CalculationID",
                        CalculationID
                    },
                    {
                        "LockInfo",
                        LockInfo
                    }
                };
                // The server does the deletion, given the calculation type, the id and LockInfo;
                // the returned string is not used, and the refresh follows only if the call does
                // not throw.
                RenveFen.Client.Helpers.Utils.ServerPostCall<string>("Workbook/DeleteTrialBalance", dictionary);
                Program.DoCalculationRefresh(CalculationType, CalculationID);
            }
            catch(Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void manageReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try       
            {
                SaveAndUpdateValues();
                // The dialog gets this control together with the company and calculation identity,
                // and opens after pending changes are saved.
                var dlg = new WorkbookManageReports(this)
                {
                    CurrentCompany = ThisCompany,
                    CalculationType = CalculationType,
                    CalculationID = CalculationID
                };
                dlg.ShowDialog(this);
            }
            catch(Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Captures the fill pattern, fill colour and four edge borders so that SetCellState can
        /// later put a highlighted cell back as it was.
        /// </summary>
        // The Client CellState holds DevExpress-typed values: the SpreadsheetGear ones are stored and
        // restored through enum casts (a round trip; Pattern.Solid and PatternType.Solid are both 1).
        private CellState GetCellState(IRange cell)
        {
            var cs = new CellState
            {
                Pattern = (DevExpress.Spreadsheet.PatternType)cell.Interior.Pattern,
                PatternColour = cell.Interior.PatternColor,
                BorderTopStyle = (DevExpress.Spreadsheet.BorderLineStyle)cell.Borders[BordersIndex.EdgeTop].LineStyle,
                BorderTopWeight = (int)cell.Borders[BordersIndex.EdgeTop].Weight,
                BorderRightStyle = (DevExpress.Spreadsheet.BorderLineStyle)cell.Borders[BordersIndex.EdgeRight].LineStyle,
                BorderRightWeight = (int)cell.Borders[BordersIndex.EdgeRight].Weight,
                BorderBottomStyle = (DevExpress.Spreadsheet.BorderLineStyle)cell.Borders[BordersIndex.EdgeBottom].LineStyle,
                BorderBottomWeight = (int)cell.Borders[BordersIndex.EdgeBottom].Weight,
                BorderLeftStyle = (DevExpress.Spreadsheet.BorderLineStyle)cell.Borders[BordersIndex.EdgeLeft].LineStyle,
                BorderLeftWeight = (int)cell.Borders[BordersIndex.EdgeLeft].Weight
            };
            return cs;
        }

        /// <summary>
        /// Puts back what GetCellState captured by casting the stored values to SpreadsheetGear
        /// types; all four edge weights are set before the four line styles.
        /// </summary>
        private void SetCellState(IRange cell, CellState cellState)
        {
            cell.Interior.Pattern = (Pattern)cellState.Pattern;
            cell.Interior.PatternColor = cellState.PatternColour;

            cell.Borders[BordersIndex.EdgeTop].Weight = (BorderWeight)cellState.BorderTopWeight;
            cell.Borders[BordersIndex.EdgeRight].Weight = (BorderWeight)cellState.BorderRightWeight;
            cell.Borders[BordersIndex.EdgeBottom].Weight = (BorderWeight)cellState.BorderBottomWeight;
            cell.Borders[BordersIndex.EdgeLeft].Weight = (BorderWeight)cellState.BorderLeftWeight;

            cell.Borders[BordersIndex.EdgeTop].LineStyle = (LineStyle)cellState.BorderTopStyle;
            cell.Borders[BordersIndex.EdgeRight].LineStyle = (LineStyle)cellState.BorderRightStyle;
            cell.Borders[BordersIndex.EdgeBottom].LineStyle = (LineStyle)cellState.BorderBottomStyle;
            cell.Borders[BordersIndex.EdgeLeft].LineStyle = (LineStyle)cellState.BorderLeftStyle;
        }

        /// <summary>
        /// Both dictionaries use the same HighlightObjectData keys, so they are cleared together to
        /// stay in step.
        /// </summary>
        private void ClearHighlights()
        {
            _highlights.Clear();
            _highlightTips.Clear();
        }
        
        private void AddHighlight(IRange cell, CellState cellState, string tooltipString, bool ismap,
            bool isOpenGroup, bool isCloseGroup, bool isAttachment, bool isLookup, bool isComment,
            bool isCommentValidated, int mappedcount, bool isCommentValidatable = false)
        {
            HighlightObjectData found = null;
            // An existing highlight is found by comparing worksheet name and cell address,
            // scanning every highlight in turn.
            foreach (var r in _highlights)
            {
                if (r.Value.Worksheet.Name == cell.Worksheet.Name && r.Value.Address == cell.Address)
                {
                    found = r.Key;
                    break;
                }
            }

            if (found == null)
            {
                // A cell seen for the first time gets a new entry with a fresh GUID id and the
                // colour of its captured pattern colour.
                var hod = new HighlightObjectData
                {
                    Color = Color.GetDrawingColor(cellState.PatternColour),
                    Id = Guid.NewGuid().ToString(), 
                    IsClosingGrouping = isCloseGroup,
                    IsOpenGrouping = isOpenGroup,
                    HasAttachment = false,
                    IsLookup = isLookup,
                    IsMappable = ismap,
                    IsComment = isComment,
                    isCommentValidated = isCommentValidated,
                    MappedCount = mappedcount,
                    isCommentValidatable = isCommentValidatable
                };
                // Lookup cells take the fixed colour RGB(255, 204, 0) instead of their fill
                // colour.
                if (isLookup) hod.Color = System.Drawing.Color.FromArgb(255, 204, 0);
                _highlights.Add(hod, cell);
                _highlightTips.Add(hod, tooltipString);
            }
            else
            {
                // A repeated cell keeps the flags and mapped count from its first call. Its
                // tooltip gains the new text on a new line unless that text already appears within
                // it (a substring check), e.g. Mapped followed by Comment gives Mapped, a line
                // break, then Comment.
                if(!_highlightTips[found].Contains(tooltipString))
                    _highlightTips[found] += "\n" + tooltipString;
                // Comment state is the only part a later call can change, and only when that call
                // is for a comment.
                if (isComment)
                {
                    found.IsComment = isComment;
                    found.isCommentValidated = isCommentValidated;
                    found.isCommentValidatable = isCommentValidatable;
                }
            }   
        }

        internal void DoMappedCountForCells()
        {
            var mapping = WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook);
            // The counts are rebuilt from scratch. For row i of the mapping sheet's used range,
            // the ThisWorksheetMappings entries whose WorksheetRow equals i are counted, and the
            // count is stored under that row's mapping key (Item5 of GetMappingInfo) with single
            // quotes removed.
            MappedCellCounts.Clear();
            for (var i = 0; i < mapping.UsedRange.RowCount; i++)
            {
                var c = ThisWorksheetMappings.Where(m => m.WorksheetRow == i).Count();
                var mapinfo = WorkbookUtils.GetMappingInfo(mapping.Cells[i, 0, i, 2]);
                MappedCellCounts[mapinfo.Item5.Replace("'", "")] = c;
            }
        }

        private int GetMappedCellCounts(IRange cell)
        {
            // The key is built in the same form as in DoMappedCountForCells: the sheet name
            // without quotes, then !, then the address without $. For example, sheet 'Tax Calc'
            // and $B$3 give Tax Calc!B3. A cell with no entry counts 0.
            var shcell = cell.Worksheet.Name.Replace("'", "") + "!" + cell.Address.Replace("$", "");
            var ret = 0;
            if (MappedCellCounts.ContainsKey(shcell))
                ret = MappedCellCounts[shcell.Replace("'", "")];
            return ret;
        }
#pragma warning restore IDE1006 // naming rule violation: does not begin with upper case letter
    }
}
