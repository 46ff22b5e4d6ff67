/*
 * Menu handlers for datasheets, which are worksheets tied by sheet name to integration definitions
 * in WorkBookIntegrationDefinitions, plus a few view and close handlers. Delete, new and redesign
 * each save first, change the sheet while holding the workbook set lock, and save again. Import
 * loads ThisWorkbook.Content as CSV into a separate DevExpress workbook and shows
 * DataSheetImporter2 on that data. If accepted, DrawCSVDataIntoWorkbook replaces the active
 * workbook with a copy redrawn from the importer's table. While dialogs are open, SuspendAutoSave
 * is set, and every handler clears it again on exit.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Undo;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using System.Runtime.CompilerServices;

namespace RenveFen.Client.UserControls.Base {
	public partial class WorkbookControl : MappableControl {
		/// <summary>
		/// Saves first and resolves the definition for the active sheet. It returns without changes
		/// when the sheet has no definition or the user does not confirm, since No is the default
		/// button.
		/// </summary>
		private void btnDeleteDataSheetStripMenuItem_Click( object sender, EventArgs e ) {
			SaveAndUpdateValues();
			SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet();

			if( CurrentIntegrationDefinition == null ) { return; }

			if( XtraMessageBox.Show( this, "Are you sure you want to delete the currently selected Datasheet?", 
					caption: "Delete Current Datasheet", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) != DialogResult.Yes )
			{
				return;
			}

			// The sheet is captured after the lock is taken, and the lock is held until the
			// finally block has deleted it and saved.
			wbMain.ActiveWorkbookSet.GetLock();

			var wSheet = wbMain.ActiveWorksheet;

			try {
				// Walks backwards so RemoveAt never shifts an index not yet visited. Every
				// definition with this sheet name is tried, and a definition leaves the local list
				// only when the server's soft delete returns true.
				for( int i = WorkBookIntegrationDefinitions.Count - 1; i >= 0; i-- )
					if( WorkBookIntegrationDefinitions[i].SheetName == wSheet.Name )
						if( Utils.ServerPostCall<bool>( "DataIntegration/SoftDeleteIntegrationDefinition", WorkBookIntegrationDefinitions[i].ID ) )
							WorkBookIntegrationDefinitions.RemoveAt( i );

				WorkbookUtils.RemoveAttachedReconFormulas( wSheet );
			} catch( Exception ex ) {
				Program.HandleError( ex );
			} finally {
				// Runs even if a server call or the recon formula removal threw, so the sheet is
				// always deleted. The flag suppresses the missing-definition message while the
				// index sheet is rebuilt, the first sheet is activated and values are saved.
				wSheet.Delete();
				DoNotShowMissingDataSheetDefinitionMessage = true;
				WorkbookUtils.CreateIndexSheet( wbMain.ActiveWorkbook, ThisTaxPeriod.EndDate );
				wbMain.ActiveWorksheet = wbMain.ActiveWorkbook.Worksheets[0];

				SaveAndUpdateValues();

				wbMain.ActiveWorkbookSet.ReleaseLock();
				DoNotShowMissingDataSheetDefinitionMessage = false;
			}
		}

		/// <summary>
		/// Keeps the active sheet name and the original file so either can be restored: the sheet
		/// by name after the workbook is replaced, the file on cancel or error.
		/// </summary>
		private void btnImportIntoDataSheetStripMenuItem_Click( object sender, EventArgs e ) {
			var activeSheetName = wbMain.ActiveSheet.Name;
			var origFile = ThisWorkbook.OriginalFile;
			SuspendAutoSave = true;
			var workbook = new DevExpress.Spreadsheet.Workbook();
			// PopulateWorkBook in the catch swaps in a new workbook set, so the set locked here is
			// the one released in finally.
			var lockedWorkbookSet = wbMain.ActiveWorkbookSet;
			lockedWorkbookSet.GetLock();
			wbMain.SuspendLayout();
			try {
				// The wait operation clears OriginalFile, then loads the content as CSV with
				// formulas turned into values and the description column excluded. It inserts a
				// row at FirstRowToRetrieve and writes DescriptionColumnName into row 0 of that
				// column. The resulting sheet goes to the importer with the definition ID and the
				// tax period details.
				var importer = new DataSheetImporter2( WaitOperationManager.Instance.StartBlockingWaitOperation( ParentForm, 
						new IndeterminateWaitOperationTask( "Loading DataSheet information...", "" ), controller => {
							ThisWorkbook.OriginalFile = "";
							workbook.History.IsEnabled = false;
							workbook.Options.External.Workbooks.SkipLoad = true;
							workbook.Options.Import.Csv.ConvertFormulasToValues = true;
							workbook.Options.Import.Csv.DetectEncodingAutomatically = true;
							workbook.Options.Import.Csv.ExcludedColumns.Add( CurrentIntegrationDefinition.DescriptionColumnIndex );
							workbook.Options.DefaultFormat = DevExpress.Spreadsheet.DocumentFormat.Csv;
							workbook.LoadDocument( new MemoryStream(ThisWorkbook.Content) );
							workbook.Worksheets.ActiveWorksheet.Rows[CurrentIntegrationDefinition.FirstRowToRetrieve].Insert( DevExpress.Spreadsheet.InsertMode.ShiftDown );
							workbook.Worksheets.ActiveWorksheet.Cells[0, CurrentIntegrationDefinition.DescriptionColumnIndex].Value = CurrentIntegrationDefinition.DescriptionColumnName;
							return workbook.Worksheets.ActiveWorksheet; } ), CurrentIntegrationDefinition.ID, ThisTaxPeriod, new TaxYearAndPeriodObject( ThisTaxYear, ThisTaxPeriod ), ThisTaxYear, Program.CurrentUser );

				if( importer.ShowDialog( this ) == DialogResult.OK ) {
					WaitOperationManager.Instance.StartBlockingWaitOperation( ParentForm, new IndeterminateWaitOperationTask( "Updating workbook...", "" ), controller => {
						// Undo history and external workbook loading are switched off during the
						// redraw, then switched back on for the new workbook.
						wbMain.ActiveWorkbook.History.IsEnabled = false;
						wbMain.ActiveWorkbook.Options.External.Workbooks.SkipLoad = true;
						wbMain.ActiveWorkbook = DrawCSVDataIntoWorkbook( importer.Table, wbMain.ActiveWorkbook.Name, isWorkbook: false, clearOriginalFile: true );
						wbMain.ActiveWorkbook.History.IsEnabled = true;
						wbMain.ActiveWorkbook.Options.External.Workbooks.SkipLoad = false;
						// Adds or replaces a custom XML part keyed by the current tax year, then
						// stores the saved original file in the last part of the collection.
						wbMain.ActiveWorkbook.CustomXmlParts.AddOrReplaceXmlPart( Program.CurrentTaxYear.ToString() );
						wbMain.ActiveWorkbook.CustomXmlParts[wbMain.ActiveWorkbook.CustomXmlParts.Count - 1].CustomXml = origFile;
					} );
					SaveAndUpdateValues();

					importer.Dispose();

					// The workbook object was replaced, so the sheet is found again by its name.
					wbMain.ActiveWorkbook.Worksheets[activeSheetName].Select();
				} else {
					ThisWorkbook.OriginalFile = origFile;
				}
			} catch( Exception ex ) {
				Program.HandleError( ex );
				ThisWorkbook.OriginalFile = origFile;
				// Restores the original file and reloads the workbook from its source, which swaps
				// in a new workbook set.
				PopulateWorkBook();
			} finally {
				workbook.Dispose();

				wbMain.ResumeLayout();

				lockedWorkbookSet.ReleaseLock();
				LocalRefreshMappingCellList();

				SuspendAutoSave = false;
			}
		}

		/// <summary>
		/// Draws the table (a header row of its column names, then its rows) into a new workbook named
		/// workbookName, which is returned. For a datasheet (isWorkbook false) the new workbook is a copy of
		/// the current one whose active sheet is redrawn from the table; for a workbook the table fills its
		/// only sheet. clearOriginalFile clears ThisWorkbook.OriginalFile.
		/// </summary>
		private SpreadsheetGear.IWorkbook DrawCSVDataIntoWorkbook( DataTable table, string workbookName, bool isWorkbook, bool clearOriginalFile ) {
			// For a datasheet, the copy is made by saving the active workbook as OpenXML bytes and
			// opening them into the same set, so the original is left untouched.
			var newWorkbook = isWorkbook ? wbMain.ActiveWorkbookSet.Workbooks.Add()
				: wbMain.ActiveWorkbookSet.Workbooks.OpenFromMemory( wbMain.ActiveWorkbook.SaveToMemory( FileFormat.OpenXMLWorkbook ) );
			var sheet = isWorkbook ? newWorkbook.Worksheets[0] : newWorkbook.Worksheets[wbMain.ActiveWorkbook.ActiveWorksheet.Name];
			// Clears existing values so no stale rows remain below the table, whose data starts at
			// row 1.
			sheet.Cells.ClearContents();
			// Row 0 holds the column names, and table row r goes to sheet row r+1. For example, 2
			// columns and 3 rows fill A1:B1 with names and A2:B4 with values. DBNull is written as
			// null, leaving the cell empty.
			for( int column = 0; column < table.Columns.Count; column++ ) {
				sheet.Cells[0, column].Value = table.Columns[column].ColumnName;
				for( int row = 0; row < table.Rows.Count; row++ )
					sheet.Cells[row + 1, column].Value = table.Rows[row][column] == DBNull.Value ? null : table.Rows[row][column];
			}
			newWorkbook.Name = workbookName;
			if( clearOriginalFile ) ThisWorkbook.OriginalFile = string.Empty;
			return newWorkbook;
		}

		/// <summary>
		/// Builds a fresh definition for this workbook and shows the designer. On cancel, the outer
		/// finally still clears SuspendAutoSave and disposes the designer.
		/// </summary>
		private void btnNewDataSheetStripMenuItem_Click( object sender, EventArgs e ) {
			SaveAndUpdateValues();

			CurrentIntegrationDefinition = new IntegrationDefinition( WorkBookID );
			var datasheetDesigner = new DataSheetDesigner( CurrentIntegrationDefinition );
			SuspendAutoSave = true;

			try {
				if( datasheetDesigner.ShowDialog( this ) != DialogResult.OK )
					return;

				wbMain.ActiveWorkbookSet.GetLock();
				var lockReleased = false;

				// The lock is released before the sheet is drawn. lockReleased records this so the
				// finally block re-takes the lock only when it was released, keeping one GetLock
				// for its ReleaseLock. If Add throws, the lock is still held and is released as
				// is.
				try {
					wbMain.ActiveWorkbook.Worksheets.Add().Name = CurrentIntegrationDefinition.SheetName;
					wbMain.ActiveWorkbookSet.ReleaseLock();
					lockReleased = true;
					DrawSheetFromCurrentIntegrationDefinition();
				} finally {
					if( lockReleased )
						wbMain.ActiveWorkbookSet.GetLock();
					// Marks the workbook modified so the save that follows includes the new sheet.
					wbMain.ActiveWorkbook.IsModified = true;
					try {
						SaveAndUpdateValues();
					} finally {
						wbMain.ActiveWorkbookSet.ReleaseLock();
					}
				}
			} catch( Exception ex ) {
				Program.HandleError( ex );
			} finally {
				SuspendAutoSave = false;
				datasheetDesigner.Dispose();
			}
		}

		/// <summary>
		/// Autosave is suspended only while the designer dialog is open.
		/// </summary>
		private void btnRedesignDataSheetStripMenuItem_Click( object sender, EventArgs e ) {
			SaveAndUpdateValues();
			SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet();

			if( CurrentIntegrationDefinition == null ) { return; }

			var datasheetDesigner = new DataSheetDesigner( CurrentIntegrationDefinition );
			try {
				SuspendAutoSave = true;
				if( datasheetDesigner.ShowDialog( this ) != DialogResult.OK ) {
					SuspendAutoSave = false;
					return;
				}

				SuspendAutoSave = false;

				wbMain.ActiveWorkbookSet.GetLock();
				try {
					// Renames the sheet to the possibly changed SheetName. The save and lock
					// release happen even if the rename fails, and the redraw with redesign true
					// runs outside the lock.
					wbMain.ActiveWorksheet.Name = CurrentIntegrationDefinition.SheetName;
				} finally {
					SaveAndUpdateValues();
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}

				DrawSheetFromCurrentIntegrationDefinition( redesign: true );
			} catch( Exception ex ) {
				Program.HandleError( ex );
			} finally {
				datasheetDesigner.Dispose();
			}
		}

		/// <summary>
		/// Runs the resize as an UndoIgnoringGenericCommand under the lock. UnprotectSheet reports
		/// whether the sheet was protected, and it is protected again only in that case. Recon
		/// sheets use ResizeReconColumns, while other sheets autofit all columns.
		/// </summary>
		private void btnResizeCells_Click( object sender, EventArgs e ) {
			wbMain.ActiveWorkbookSet.GetLock();
			try {
				wbMain.ActiveCommandManager.Execute( new UndoIgnoringGenericCommand( wbMain.ActiveWorkbook, () => {
					var wasProtected = wbMain.ActiveWorksheet.UnprotectSheet();
					if( wbMain.ActiveWorksheet.IsReconSheet() ) {
						wbMain.ActiveWorksheet.ResizeReconColumns();
					} else {
						wbMain.ActiveWorksheet.Cells.Columns.AutoFit();
					}
					if( wasProtected )
						wbMain.ActiveWorksheet.ProtectSheet();
				} ) );
			} finally {
				wbMain.ActiveWorkbookSet.ReleaseLock();
			}
		}

		private void btnShowAttachments_Click( object sender, EventArgs e ) {
			OpenAttachmentWindowBasic();
		}

		/// <summary>
		/// Returns true to stop the close only when the base class does. Otherwise it saves,
		/// reports any error and returns false, so the close goes ahead. In the designer it never
		/// cancels.
		/// </summary>
		public override bool CancelClose() {
			if( DesignMode ) return false;

			try {
				if( base.CancelClose() ) return true;

				SaveAndUpdateValues();
			} catch( Exception ex ) {
				Program.HandleError( ex );
			}
			return false;
		}

		private void debugModeToolStripMenuItem_Click( object sender, EventArgs e ) {
			ToggleDebugMode( !_adminDebugMode );
		}

		private void ToggleDebugMode( bool newValue ) {
			wbMain.ActiveCommandManager.Execute( new UndoIgnoringGenericCommand( wbMain.ActiveWorkbook, () => {
			} ) );
		}

		private bool DoesRangeHaveMergedCells( IRange range ) {
			return range.Cells.Cast<IRange>().Any( cell => cell.MergeCellsDefined );
		}

		/// <summary>
		/// Toggles the highlight background, keeps the menu check mark in step, repaints the grid
		/// and stores the choice in the user's personal settings.
		/// </summary>
		private void drawHighlightBackgroundToolStripMenuItem_Click_1( object sender, EventArgs e ) {
			_showHighlightBackground = !_showHighlightBackground;
			drawHighlightBackgroundToolStripMenuItem.Checked = _showHighlightBackground;
			wbMain.Invalidate();
			SaveUserPersonalSettings();
		}
	}
}
