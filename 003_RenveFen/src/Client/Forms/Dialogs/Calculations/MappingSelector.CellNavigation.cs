/*
 * Handles the grid events of the mapping selector and keeps its rows in step with cells of a
 * linked workbook control. A cell edit checks the row's new name and puts back OriginalName if the
 * name is rejected. A click copies the single selected row's first WorksheetCell into SelectedCell
 * and raises SelectedCellChanged, and a right click also opens a navigation popup.
 * NavigateToSelectedCell finds or fetches again the linked workbook control, brings its tab
 * forward and selects the cell at SheetLocation, with NavigatingToCell blocking re-entry.
 * SetSelectedRowFromCalc works the other way, from a calculation item back to its grid row and
 * detail row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraTreeList.Nodes;
using Newtonsoft.Json;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public partial class MappingSelector : XtraUserControl
    {
        private void GridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Negative handles belong to group or special rows, which carry no record to check.
            if (e.RowHandle < 0) 
                return;

            CalculationMappingManager.MappableRecord record = gridView1.GetRow(e.RowHandle) as CalculationMappingManager.MappableRecord;
            

            // The checks run in order: a leading '=' is tested before a blank name. Each failure
            // puts back OriginalName and returns without setting DataModified.
            if(record.Name.StartsWith("=")) {
                MessageBox.Show("The name you have entered is invalid. Names cannot start with '='", "Mappable cell name invalid:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                record.Name = record.OriginalName;
                return;
            }

            if (record.Name.Length == 0)
            {
                record.Name = record.OriginalName;
                MessageBox.Show("The name you have entered is invalid.", "Mappable cell names cannot be blank:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only a valid and unique name marks the data as changed and shows barButtonItem1.
            if (CurrentMapDataBlock.IsNameUnique(record))
            {
                DataModified = true;
                barButtonItem1.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
			}
            else
            {
                MessageBox.Show("The name you have entered is already in use.", "Mappable cell names must be unique:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                record.Name = record.OriginalName;
            }
        }
        private void GridView_RowClick(object sender, RowClickEventArgs e)
        {
            // Selection is synced on every click, so the popup below acts on the row just clicked.
            CheckRowSelection();

            if (e.Button == MouseButtons.Right)
            {
                if(LinkedWorkbookControl != null)
                {
                    if (!LinkedWorkbookControl.IsDisposed)
                    {
                        var p = e.Location;
                        // The popup is offset 15 pixels right and down from the click, so a click
                        // at (100, 40) shows it at (115, 55) before conversion to screen
                        // coordinates.
                        p.X += 15;
                        p.Y += 15;

                        GetCalculationItemsMappedToSelected();

                        popupNavMenu.ShowPopup(PointToScreen(p));
                    }
                    else
                    {
                        // A disposed control reference is cleared and no popup is shown;
                        // navigation later fetches the control again.
                        LinkedWorkbookControl = null;
                    }
                }
            }
        }
        private void GridView_SetRowStyle(object sender, RowStyleEventArgs e)
        {
            if (relinkingDataInProgress)
                return;

            if (e.RowHandle < 0)
                return;

            // A non-null IsInvalid value takes precedence and ends styling; the row turns pink
            // with red text only when the value reads "Yes".
            var value = gridView1.GetRowCellValue(e.RowHandle, "IsInvalid");

            if(value != null)
            {
                if(value.ToString() == "Yes")
                {
                    e.Appearance.BackColor = Color.Pink;
                    e.Appearance.ForeColor = Color.Red;
                }

                return;
            }

            // This is reached only when IsInvalid is null. A non-empty LookupKey gives light
            // yellow, an empty one gives white, and null keeps the default look.
            value = gridView1.GetRowCellValue(e.RowHandle, "LookupKey");


            if (value != null)
            {
                if(value.ToString().Length > 0)
                {
                    e.Appearance.BackColor = Color.LightYellow;
                }
                else
                {
                    e.Appearance.BackColor = Color.White;
                }
            }
        }

        public GridView GetMainGrid()
        {
            return gridView1;
        }

        private void CheckRowSelection()
        {
            try
            {

            // Only exactly one selected row updates SelectedCell; zero or several selected rows
            // leave it as it was. Errors are reported at medium severity instead of escaping the
            // click handler.
            if( gridView1.GetSelectedRows().Length == 1 )
            {
                SetSelectedCell();
            }

            }
            catch(Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void NavigateToSelectedCell(int gridRowID, int clicks)
        {
            if (SelectedCell != null)
            {
                // The current reference is kept so it can be put back below if SelectedCell has
                // become null in the meantime.
                var sButtonCell = SelectedCell;

                // Guards against re-entry. Each exit path below must clear the flag, which is why
                // every early return resets it first.
                if (NavigatingToCell)
                    return;

                NavigatingToCell = true;
                
                if(LinkedWorkbookControl == null || LinkedWorkbookControl.IsDisposed)
                {
                    // The control is fetched by WorkbookCalcID and calculation type, and stored on
                    // both the data block and this control.
                    CurrentMapDataBlock.LinkedWorkbookControl = CalculationMappingManager.TryGetWorkbookReferenceFromWorkbookManager(CurrentMapDataBlock.WorkbookCalcID, CurrentMapDataBlock.CurrentCalculationType);
                    LinkedWorkbookControl = CurrentMapDataBlock.LinkedWorkbookControl;

                    if ((LinkedWorkbookControl == null) || (LinkedWorkbookControl.IsDisposed) )
                    {
                        LinkedWorkbookControl = null;

                        // When no workbook is available, a click count above one opens the
                        // workbook at the selected cell's location; a single click just stops.
                        if(clicks > 1)
                        {
                            NavigatingToCell = false;
                            OpenWorkbook(SelectedCell.SheetLocation);

                            return;
                        }

                        NavigatingToCell = false;

                        return;
                    }
                }

                var tcForm = Program.MainTCForm;

                // Finds the tab in the main form's tabbed view that hosts the linked control.
                var LinkedWorkbookDocument = tcForm.tvMain.Documents.FirstOrDefault(x => x.Control == LinkedWorkbookControl);

                if (LinkedWorkbookDocument != null)
                {
                    bool inDocumentGroup = false;

                    // The tab counts as shown when it is the selected document of any group. It is
                    // activated and repainted only when it is not shown and clicks is above one.
                    foreach (DocumentGroup dgroup in tcForm.tvMain.DocumentGroups)
                    {
                        if (dgroup.SelectedDocument == LinkedWorkbookDocument)
                        {
                            inDocumentGroup = true;
                            break;
                        }
                    }

                    if (!inDocumentGroup && clicks > 1)
                    {
                        tcForm.tvMain.ActivateDocument(LinkedWorkbookControl);
                        LinkedWorkbookControl.Invalidate(true);
                    }

                    if(SelectedCell == null)
                        SelectedCell = sButtonCell;

                    if(SelectedCell != null && SelectedCell.SheetLocation.Length > 0)
                    {
                        // Layout is suspended while the cell is selected and resumed in finally,
                        // so a failed lookup still resumes layout. Errors go only to the console.
                        LinkedWorkbookControl.SuspendLayout();

                        try
                        {
                            SelectWorkbookCellByThisSelectedCell();
                        }
                        catch
                        {
                            Console.WriteLine("Error trying to navigate [Mapping manager]");
                        }
                        finally
                        {
                            LinkedWorkbookControl.ResumeLayout();
                        }
                    }
                }
                else
                {
                    // The control exists but no tab hosts it, so the workbook is opened using the
                    // company, tax period, lock ID and cell location.
                    OpenWorkbookToLink();
                }

				NavigatingToCell = false;
			}
        }

        private SpreadsheetGear.IRange SelectWorkbookCellByThisSelectedCell()
        {
            // GetCell resolves the SheetLocation text. A null result shows a message and returns
            // null, so callers get null when no cell is found.
            var c = LinkedWorkbookControl.wbMain.ActiveWorkbook.GetCell(SelectedCell.SheetLocation);

            if ( c == null )
            {
                MessageBox.Show("The workbook cell could not be located, if the cell is on a datasheet or recon datasheet the key it is looking up was not found.", "Cell was not found:");
                return null;
            }

            // The cell's worksheet is made active before Select, so the selection lands on the
            // sheet being shown; the cell is then scrolled into view.
            LinkedWorkbookControl.wbMain.ActiveWorksheet = c.Worksheet;

            c.Select();

            LinkedWorkbookControl.EnsureSelectedCellIsVisible(false);

            return c;
        }

        private void OpenWorkbookToLink()
        {
            CalculationMappingManager.OpenWorkbookAndFocusCell(CurrentMapDataBlock.CurrentCompanyID,
                                    CurrentMapDataBlock.TaxPeriodID,
                                    LinkedWindowLockInfo.LockID,
                                    SelectedCell.SheetLocation);
        }

        private void SetSelectedCell()
        {
            int[] selectedRows = gridView1.GetSelectedRows();

            if (selectedRows.Length > 0)
            {
                // A group row has no record, so it clears SelectedCell the same way an empty
                // selection does.
                if(!gridView1.IsGroupRow(selectedRows[0]))
                {
                    var GridRow = gridView1.GetRow(selectedRows[0]) as CalculationMappingManager.MappableRecord;
                    // The row's Tag holds its list of worksheet cells, and only the first one is
                    // used. SelectedWorkbookTopLeftCell is its SheetLocation with "!A1" appended.
                    List<WorksheetCell> cells = (List<WorksheetCell>)GridRow.Tag;

                    SelectedWorkbookTopLeftCell = cells[0].SheetLocation + "!A1";

                    SelectedCell = cells[0];
                }
                else
                {
                    SelectedCell = null;
                }
            }
            else
            {
                SelectedCell = null;
            }

            // The event is raised in every case, including when SelectedCell was cleared.
            SelectedCellChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetSelectedRowFromCalc(int CalculationID, int MapSheetRowID, long ItemID)
        {
            // The map bank is reloaded only when the requested calculation differs from the one
            // currently shown.
            if(CurrentMapDataBlock.CurrentCalculationID != CalculationID)
            {
                CalculationMappingManager.ReloadMapBankForWorkbook(CalculationID);
            }

            gridView1.ClearSelection();

            // Scans row handles from 0 to RowCount - 1 and stops at the first record with a
            // matching MapSheetRowID. If none matches, the only effect is a cleared selection.
            for (var x = 0; x < gridView1.RowCount; x++)
            {
                var r = gridView1.GetRow(x);
                var rf = r as CalculationMappingManager.MappableRecord;
                if ((rf != null) && (rf.MapSheetRowID == MapSheetRowID))
                {
                    // The flag is set while the row is focused and expanded, and it is reset
                    // before the method returns.
                    DoingReverseLookupFromCalc = true;
                    ReverseLookupItemID = ItemID;
                    gridView1.FocusedRowHandle = x;
                    gridView1.ExpandMasterRow(x);

                    if(LinkedWorkbookControl != null)
                    {
                        if (!LinkedWorkbookControl.IsDisposed)
                        {
                            var cs = LinkedWorkbookControl.wbMain.ActiveCell;

                            // RangeToLocation gives a rectangle in the workbook control's own
                            // coordinates. It is converted to screen coordinates before
                            // MappingUIPainter links it to grid row x.
                            var cellBounds = LinkedWorkbookControl.wbMain.RangeToLocation(cs);

                            cellBounds = LinkedWorkbookControl.wbMain.RectangleToScreen(cellBounds);

                            MappingUIPainter.AddWorkbookLink(new Point(cellBounds.Left, cellBounds.Top), cellBounds, x, RootGridControll, Color.LightBlue, 2);
                        }
                        else
                        {
                            LinkedWorkbookControl = null;
                        }
                    }

                    // Gets the detail view for the relation now shown in row x; it is null when no
                    // detail view is available.
                    GridView detailView2 = gridView1.GetDetailView(x, gridView1.GetVisibleDetailRelationIndex(x)) as GridView;

                    if (DoingReverseLookupFromCalc && detailView2 != null)
                    {
                        // Each detail row whose mapInfo.ItemID equals the requested item is
                        // selected and focused, and all others are unselected. If several rows
                        // match, the last one keeps the focus.
                        for (var y = 0; y < detailView2.RowCount; y++)
                        {
                            if ((detailView2.GetRow(y) as CalculationMappingManager.MappingEndpointRecord).mapInfo.ItemID == ReverseLookupItemID)
                            {
                                detailView2.SelectRow(y);
                                detailView2.FocusedRowHandle = y;
                                detailView2.Focus();
                            }
                            else
                            {
                                detailView2.UnselectRow(y);
                            }
                        }
                    }
					DoingReverseLookupFromCalc = false;

                    return;
                }
            }
        }
    }
}
