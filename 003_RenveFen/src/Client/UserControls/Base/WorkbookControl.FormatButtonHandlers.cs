/*
 * Handles the formatting toolbar and menu clicks of the workbook control, plus the save routine
 * that the rename handler calls. Each format handler runs the same sequence: take the workbook set
 * lock, build an undoable command from the current range selection, run it through the view's
 * command manager, and release the lock in a finally block so a throwing command cannot leave the
 * workbook locked. Toggle buttons then read their checked state back from the selection.
 * Exceptions caught in a handler go to Program.HandleError at medium severity rather than escaping
 * the click event.
 */
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        #region EVENTS

        /// <summary>
        /// Bold is applied through BoldCommand so the change goes on the undo stack. The button
        /// state is read back from RangeSelection.Font.Bold only when Execute returns true, so it
        /// shows what the command left on the selection rather than the button's earlier state.
        /// </summary>
        private void btnBold_Click(object sender, EventArgs
            e)
        {

            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.BoldCommand boldCommand = new
                       Helpers.Undo.BoldCommand(wbMain.RangeSelection);
                    if (wbMain.ActiveCommandManager.Execute(boldCommand))
                        btnBold.Checked = wbMain.RangeSelection.Font.Bold;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnItalic_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.ItalicCommand italicCommand = new
                       Helpers.Undo.ItalicCommand(wbMain.RangeSelection);
                    // As with bold, the checked state is refreshed from the selection's Italic
                    // flag only after a successful Execute.
                    if (wbMain.ActiveCommandManager.Execute(italicCommand)) btnItalic.Checked = wbMain.RangeSelection.Font.Italic;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnUnderline_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.UnderlineCommand
                   underlineCommand = new
                       Helpers.Undo.UnderlineCommand(wbMain.RangeSelection);
                    // Underline has several styles, so any style other than UnderlineStyle.None
                    // counts as underlined for the button; a double underline, for example, still
                    // leaves the button checked.
                    if (wbMain.ActiveCommandManager.Execute(underlineCommand))
                        btnUnderline.Checked = wbMain.RangeSelection.Font.Underline != UnderlineStyle.None;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Each of the three alignment buttons runs its own justify command. It then checks itself
        /// only if the selection's HorizontalAlignment now equals its alignment, and the other two
        /// alignment buttons are not updated here.
        /// </summary>
        private void btnLeft_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.LeftJustifyCommand
                   leftJustifyCommand = new
                       Helpers.Undo.LeftJustifyCommand(wbMain.RangeSelection);
                    if (wbMain.ActiveCommandManager.Execute(leftJustifyCommand))
                        btnLeft.Checked =
                           wbMain.RangeSelection.HorizontalAlignment == HAlign.Left;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnCentre_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.CentreJustifyCommand
                   centerJustifyCommand = new
                       Helpers.Undo.CentreJustifyCommand(wbMain.RangeSelection);
                    if (wbMain.ActiveCommandManager.Execute(centerJustifyCommand))
                        btnCentre.Checked =
                           wbMain.RangeSelection.HorizontalAlignment == HAlign.Center;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.RightJustifyCommand
                   rightJustifyCommand = new
                       Helpers.Undo.RightJustifyCommand(wbMain.RangeSelection);
                    if (wbMain.ActiveCommandManager.Execute(rightJustifyCommand))
                        btnRight.Checked =
                           wbMain.RangeSelection.HorizontalAlignment == HAlign.Right;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnMerge_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try

                {
                    Helpers.Undo.MergeCommand mergeCommand = new
                       Helpers.Undo.MergeCommand(wbMain.RangeSelection);
                    // The merge button reflects RangeSelection.MergeCells after execution, and the
                    // command receives the whole current selection as its range.
                    if (wbMain.ActiveCommandManager.Execute(mergeCommand))
                        btnMerge.Checked = wbMain.RangeSelection.MergeCells;
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The accounting button and the southAfrica menu item build the same NumberFormatCommand
        /// with an identical format string, so a change to one must be copied to the other to keep
        /// them in step. The result of Execute is ignored because no button state depends on a
        /// number format.
        /// </summary>
        private void btnAccounting_ButtonClick(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    Helpers.Undo.NumberFormatCommand Accounting = new
                       Helpers.Undo.NumberFormatCommand(wbMain.RangeSelection,
                           "_(R* #,##0.00_);_(R* (#,##0.00);_(R* \"-\"??_)" + ";_(@_)");
                    wbMain.ActiveCommandManager.Execute(Accounting);
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void southAfricaRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    Helpers.Undo.NumberFormatCommand Accounting = new
                       Helpers.Undo.NumberFormatCommand(wbMain.RangeSelection,
                           "_(R* #,##0.00_);_(R* (#,##0.00);_(R* \"-\"??_)" + ";_(@_)");
                    wbMain.ActiveCommandManager.Execute(Accounting);

                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void unitedStatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unlike the other format handlers, this one calls DrawWorkBookGraphicHighlights
            // before taking the lock and outside the try block, so an exception from that call is
            // not caught by this handler.
            DrawWorkBookGraphicHighlights();
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    // The format string has the same layout as the accounting one above, with $ in
                    // place of R as the symbol.
                    Helpers.Undo.NumberFormatCommand Accounting = new
                       Helpers.Undo.NumberFormatCommand(wbMain.RangeSelection,
                           "_($* #,##0.00_);_($* (#,##0.00);_($* \"-\"??_)" + ";_(@_)");
                    wbMain.ActiveCommandManager.Execute(Accounting);
                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void otherFormatsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try

            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {

                    // The currency dialog opens modally while the workbook set lock is held, with
                    // two decimal places preselected. The command is built and run only when the
                    // user confirms with OK, using the currency and decimal places chosen in the
                    // dialog.
                    WorkbookCurrencyFormat Frm = new
                       WorkbookCurrencyFormat { DecimalPlaces = 2 };

                    if (Frm.ShowDialog(this) == DialogResult.OK)

                    {
                        Helpers.Undo.CurrencyFormatCommand commCurrencyFormat = new
                           Helpers.Undo.CurrencyFormatCommand(wbMain.RangeSelection,
                               Frm.SelectedCurrency, Frm.DecimalPlaces.Value);

                        wbMain.ActiveCommandManager.Execute(commCurrencyFormat);
                    }

                }
                finally

                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)

            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Saves this control's workbook through WorkbookManager.SaveSingleWorkbook, which receives
        /// the whole control. Normally a non-editable control or an unmodified workbook returns
        /// without saving. Admin debug mode bypasses both checks, so the save runs even when the
        /// workbook is neither editable nor modified.
        /// </summary>
        private void SaveAndUpdateValues()
        {
            if (!_editable && !_adminDebugMode) return;
            if (!wbMain.ActiveWorkbook.IsModified && !_adminDebugMode) return;
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    // _suspendHighlights stays raised for the length of the save and is cleared in
                    // the finally block after the lock is released, so it is reset even when the
                    // save throws.
                    _suspendHighlights = true;
                    Helpers.WorkbookManager.SaveSingleWorkbook(this);

                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                    _suspendHighlights = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        #endregion

    }
}
