/*
 * Click handlers for the RTL control's menus and toolbar buttons. Report menu items open deferred
 * tax, income statement and group views on the main form for the current company and period. Add
 * and delete buttons post to RTL server endpoints with the current tax period and LockInfo, then
 * call DoRefresh to reload the grid. Print and export buttons hand off to their own methods. Every
 * handler wraps its work in a try/catch that passes exceptions to Program.HandleError, so a failed
 * dialog or server call is reported and does not leave the WinForms event unhandled.
 */
#pragma warning disable VSTHRD100 // Avoid async void methods

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static RenveFen.Data.Static;
using static Program;
using static RenveFen.Data.Helper;
using DevExpress.XtraRichEdit.Commands;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;
using DevExpress.XtraEditors;
using RenveFen.TCForms;
using RenveFen.Helpers;
using RenveFen.Data.DBQueries;
using DevExpress.XtraSpreadsheet;
using RenveFen.Helpers.Excel;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog;
using System.Runtime.CompilerServices;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTLControl : Base.MappableControl
    {
        private void deferredTaxToolStripMenuItem_Click( object sender, EventArgs e )
        {
            try
            {
                // Opens the single-company deferred tax view, passing the current company, the tax
                // period ID and the ID of ThisLock.
                Program.MainTCForm.ShowDDT( CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID );
            }
            catch ( Exception ex )
            {
                // Errors from the main form are reported through the shared handler, and the menu
                // click then simply ends.
                Program.HandleError( ex );
            }
        }
        private void incomeStatementToolStripMenuItem_Click( object sender, EventArgs e )
        {
            try
            {
                Program.MainTCForm.ShowDISBS( CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID );
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void groupDTToolStripMenuItem_Click( object sender, EventArgs e )
        {
            try
            {
                // The group views take the company's groups and a date range instead of a period
                // ID. The range runs from the tax year's start to the tax period's end, and .Date
                // drops the time part of each end.
                Program.MainTCForm.ShowGroupDDT( CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID );
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void groupISToolStripMenuItem_Click( object sender, EventArgs e )
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS( CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID );
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void groupITLToolStripMenuItem_Click( object sender, EventArgs e )
        {
            try
            {
                Program.MainTCForm.ShowGroupITL( CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID );
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void btnAddTaxYear_Click( object sender, EventArgs e )
        {
            try
            {
                // The returned string is discarded. If the call throws, DoRefresh is skipped and
                // the grid keeps showing its old content while the catch reports the error.
                Helpers.Utils.ServerPostCall<string>( "RTL/AddTaxYear", new()
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "LockInfo", LockInfo }
                    }
                );

                DoRefresh();
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void btnAddItem_Click( object sender, EventArgs e )
        {
            try
            {
                // The user types the new item's title here, and the prompt starts empty.
                string newItem = XtraInputBox.Show( this, "Please enter a title for the new item:", "Add item", string.Empty );
                // An empty or null title ends the handler before any server call, so nothing is
                // added and no refresh happens.
                if ( string.IsNullOrEmpty( newItem ) )
                    return;

                Helpers.Utils.ServerPostCall<string>( "RTL/AddItem", new()
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "Name", newItem },
                        { "LockInfo", LockInfo }
                    }
                );

                DoRefresh();
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void btnDeleteTaxYear_Click( object sender, EventArgs e )
        {
            try
            {
                // Only a No answer aborts the delete; a Yes goes on to the server call.
                DialogResult dr = XtraMessageBox.Show( "Delete selected tax year?", "Delete Tax Year?", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
                if ( dr == DialogResult.No )
                    return;

                // No year is picked from the grid for this call. The request carries only the
                // current tax period and LockInfo.
                Helpers.Utils.ServerPostCall<string>( "RTL/DeleteLastYear", new()
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "LockInfo", LockInfo }
                    }
                );

                DoRefresh();
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void btnDeleteItem_Click( object sender, EventArgs e )
        {
            try
			{
				DialogResult dr = XtraMessageBox.Show( "Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
				if ( dr == DialogResult.No )
					return;

                // The Tag of the grid's current row holds its Data.Grid.Row. If the Tag is missing
                // or of another type, the handler stops here, after the user has already
                // confirmed.
                Data.Grid.Row row = dgvRTL.CurrentRow.Tag as Data.Grid.Row;

                if ( row == null )
                    return;

                CalculationItem? calcItem = null;
                // The calculation item is read from the row's LocalData under the
                // "CalculationItem" key. Its ID is what the server uses to identify the item to
                // delete.
                if ( row.LocalData.ContainsKey( "CalculationItem" ) )
                    calcItem = row.LocalData[ "CalculationItem" ] as CalculationItem;

                Helpers.Utils.ServerPostCall<string>( "RTL/DeleteItem", new()
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "CalculationItemID", calcItem.ID },
                        { "LockInfo", LockInfo }
                    }
                );

                // Comments are cleared only after the DeleteItem call returns without throwing, so
                // a failed server delete leaves every review comment in place.
                // By doing like this, we prevent deleting items' comments that weren't deleted at server
                foreach ( DataGridViewCell cell in dgvRTL.SelectedCells )
                {
                    // The comments are deleted once when a selected cell lies in the current row.
                    if ( cell.OwningRow == dgvRTL.CurrentRow )
                    {
                        // A row with no CalculationItem gives 0 through GetValueOrDefault, and the
                        // long ID is cast to int without overflow checking.
                        CommentsController.DeleteCommentsByCalcItemRowId( CalculationID, CurrentCalculationType.ToString(), (int)row.CalculationItem.GetValueOrDefault() );
                        break;
                    }
                }

                // Rebuilding the comment address table from dgvRTL and Grid comes after the
                // comment deletion and before DoRefresh reloads the data.
                CommentsController.RebuildAddressTable( dgvRTL, Grid );

                DoRefresh();
            }
			catch ( Exception ex )
			{
				Program.HandleError( ex );
			}
        }

        private void btnReviewComment_Click( object sender, EventArgs e )
        {
            try
            {
				Data.Grid.Row row = dgvRTL.CurrentRow.Tag as Data.Grid.Row;
				// Review comments are tied to a calculation group, so a row without one does
				// nothing. The row's CalculationItem is passed as it stands and may be empty.
				if ( !row.CalculationGroup.HasValue )
                    return;

                Program.MainTCForm.ShowReviewComments( this, CurrentCompanyID, CurrentTaxPeriodID, "RTL", 
                    row.CalculationGroup.Value, row.CalculationItem );
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }

        private void btnPrint_ButtonClick( object sender, EventArgs e )
        {
            try
            {
                // Prints only the calculation currently shown in this control.
                PrintCurrentCalculation();
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void selectPrintCalculationsToolStripMenuItem_Click( object sender, EventArgs e )
        {
            try
            {
                // Lets the user choose several calculations to print, in contrast to the main
                // print button.
                PrintSelectedCalculations();
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
        private void btnExport_ButtonClick( object sender, EventArgs e )
        {
            try
            {
                // Exports the calculation currently shown, with any error reported like the other
                // handlers.
                ExportCurrentCalculation();
            }
            catch ( Exception ex )
            {
                Program.HandleError( ex );
            }
        }
    }
}
