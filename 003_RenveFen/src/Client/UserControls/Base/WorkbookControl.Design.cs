/*
 * Hosts the workbook control's custom painting, cell classification, attachment dialog, full save
 * to the server and datasheet definition handling. Painting and Refresh both let the base control
 * draw first and then lay the graphic highlights on top. GetRenveFenCellTypesInRange reads the
 * mapping and grouping worksheets of the active workbook to tell whether any mapped or datasheet
 * cell falls inside a range. The save path writes index sheet, attachments and comment anchors
 * into the workbook before posting its bytes, then refreshes mapping and comment state. Workbook
 * access goes through GetLock/ReleaseLock pairs, with release kept in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Forms.Dialogs.Workbook;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;

namespace RenveFen.Client.UserControls.Base
{
	public partial class WorkbookControl
	{
		#region Draw Shadows
		/// <summary>
		/// Base painting runs first so that the highlights drawn afterwards sit on top of the grid
		/// instead of being painted over. Every traced method here follows one pattern: ShouldTrace
		/// gates enter and leave logging, traceStartTime stays 0 when entry was not traced, and
		/// exceptions are logged and rethrown with a bare throw so the original stack trace
		/// survives.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// WorkbookControl.OnPaint(PaintEventArgs)
			long traceStartTime = 0;
			#region Arguments Tracing
			// The trace level tuple is passed with every call so the logger can filter this
			// high-frequency paint path separately from the level 1 and 2 methods.
			if (logger.ShouldTrace("OnPaint(PaintEventArgs)", new[] { Tuple.Create("traceLevel", "6") }, new[] { "e" }, new Object[] { e }))
			{
				logger.TraceEnter("OnPaint(PaintEventArgs)", new[] { Tuple.Create("traceLevel", "6") }, new[] { "e" }, new Object[] { e });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				base.OnPaint(e);
				DrawWorkBookGraphicHighlights();
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("OnPaint(PaintEventArgs)", new[] { Tuple.Create("traceLevel", "6") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("OnPaint(PaintEventArgs)", new[] { Tuple.Create("traceLevel", "6") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				// Rethrowing keeps paint failures visible to the caller; the return tracing below
				// is reached only on success.
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("OnPaint(PaintEventArgs)", new[] { Tuple.Create("traceLevel", "6") }, null, null)) {
				logger.TraceLeave("OnPaint(PaintEventArgs)", new[] { Tuple.Create("traceLevel", "6") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}
		#endregion

		#region Read cells

		/// <summary>
		/// Returns which kinds of mapped or datasheet cells lie within the cells passed as a parameter
		/// </summary>
		public RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes GetRenveFenCellTypesInRange(IRange cells)
		{
			// WorkbookControl.GetRenveFenCellTypesInRange(IRange)
			long traceStartTime = 0;
			#region Arguments Tracing
			// Entry tracing records the range argument; the matching leave call at the return logs
			// the resulting flag value.
			if (logger.ShouldTrace("GetRenveFenCellTypesInRange(IRange)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "cells" }, new Object[] { cells }))
			{
				logger.TraceEnter("GetRenveFenCellTypesInRange(IRange)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "cells" }, new Object[] { cells });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				// Get all the cells we need to check against
				var firstRow = cells.Row;
				// The end bounds are exclusive: a range B2:C3 has Row 1 and RowCount 2, so lastRow
				// is 3 and the checks below accept rows 1 and 2 only; columns work the same way.
				var lastRow = cells.Row + cells.RowCount;
				var firstColumn = cells.Column;
				var lastColumn = cells.Column + cells.ColumnCount;

				// Initialize list of cell types
				var cellTypes = RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.None;

				// Track if we found a type in the list already
				var isLocationInMappingFile = false;
				// Each flag is set at most once, because each search loop breaks on its first hit;
				// both searches run whatever the other found.
				var isLocationInDataSheetFile = false;

				// Find all cells in mapping file
				var mappingUsedRange = RenveFen.Utilities.WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook).UsedRange;
				// Column 0 of every used row on the mapping worksheet holds the formula a mapping
				// points to, so each row is one mapping to test against the range.
				for (int i = 0; i < mappingUsedRange.RowCount; i++)
				{
					// Get the mapped to field
					var mappedFormula = mappingUsedRange.Rows[i, 0].Formula;

					// Validate Mapped To Field
					if (mappedFormula == "EMPTY" || mappedFormula.Contains("REF!"))
					{
						// Rows marked "EMPTY" or holding a broken reference cannot be resolved to
						// a cell, so they are skipped rather than parsed.
						continue;
					}

					// If the mapping is a sum, just get the first value as most mapping uses common formulas for sum ranges
					if (mappedFormula.Contains("SUMIF("))
					{
						// Get the first cell we are summing
						mappedFormula = RenveFen.Utilities.WorkbookUtils.LookupLinkedCellFromDatasheet(mappedFormula, wbMain.ActiveWorkbook).Replace("$", "");
					}

					// Get everything before the "!" as that is the worksheet
					var mappedToWorksheet = mappedFormula.Split('!');

					// Validate the worksheet field
					if (mappedToWorksheet[0].Replace("'", "").Replace("=", "") == cells.Worksheet.Name.Replace("'", ""))
					{
						// Cell must also be on the current worksheet, if it is continue
						var mappedCell = wbMain.ActiveWorksheet.Cells[mappedToWorksheet[1]];

						// Check if the cell is in range
						if (mappedCell != null && mappedCell.Column >= firstColumn && mappedCell.Column < lastColumn &&
							mappedCell.Row >= firstRow && mappedCell.Row < lastRow)
						{
							// One mapped cell inside the range is enough to set the MappingFile
							// flag, so the rest of the mapping rows are not examined.
							isLocationInMappingFile = true;
							break;
						}
					}
				}

				// Find all cells in datasheet file
				var groupingUsedRange = RenveFen.Utilities.WorkbookUtils.GetGroupingWorksheet(wbMain.ActiveWorkbook).UsedRange;
				// Each grouping worksheet row is checked on two reference columns, the cell format
				// in column 1 and the conversion type in column 2; a hit on either marks the range
				// as containing datasheet cells.
				for (int i = 0; i < groupingUsedRange.RowCount; i++)
				{
					// Get the cell values
					var hiddenFormula = groupingUsedRange.Rows[i, 0].Text.Replace("'", "");
					var cellFormat = groupingUsedRange.Rows[i, 1].Formula;
					var conversionType = groupingUsedRange.Rows[i, 2].Formula;

					// Get everything before the "!" as that is the worksheet
					var cellFormatWorksheet = cellFormat.Split('!');

					// Validate the worksheet field
					if (cellFormatWorksheet[0].Replace("'", "").Replace("=", "") == cells.Worksheet.Name.Replace("'", ""))
					{
						// A reference that splits into more than two parts contains more than one
						// '!'; the row is skipped entirely, so its conversion type column is not
						// checked either.
						if (cellFormatWorksheet.Length > 2)
						{
							continue;
						}

						// Cell must also be on the current worksheet, if it is continue
						var cellFormatCell = wbMain.ActiveWorksheet.Cells[cellFormatWorksheet[1]];

						// Check if the cell is in range
						if (cellFormatCell != null && cellFormatCell.Column >= firstColumn && cellFormatCell.Column < lastColumn &&
							cellFormatCell.Row >= firstRow && cellFormatCell.Row < lastRow)
						{
							// A hit on the cell format column ends the search, so the conversion
							// type column of that row is not looked at.
							isLocationInDataSheetFile = true;
							break;
						}
					}

					// ConversionType Column
					// Get everything before the "!" as that is the worksheet
					var conversionTypeWorksheet = conversionType.Split('!');

					// Validate the worksheet field
					if (conversionTypeWorksheet[0].Replace("'", "").Replace("=", "") == cells.Worksheet.Name.Replace("'", ""))
					{
						// Same rule as for the cell format column: a reference with extra '!'
						// characters skips the rest of this row.
						if (conversionTypeWorksheet.Length > 2)
						{
							continue;
						}

						// Cell must also be on the current worksheet, if it is continue
						var conversionCell = wbMain.ActiveWorksheet.Cells[conversionTypeWorksheet[1]];

						// Check if the cell is in range
						if (conversionCell != null && conversionCell.Column >= firstColumn && conversionCell.Column < lastColumn &&
							conversionCell.Row >= firstRow && conversionCell.Row < lastRow)
						{
							// A conversion type cell inside the range also counts as a datasheet
							// cell and ends the search.
							isLocationInDataSheetFile = true;
							break;
						}
					}
				}

				// Add the found types to the main cell type enum
				if (isLocationInMappingFile)
				{
					// The result is a flag set: None when neither search hit, and MappingFile,
					// DatasheetFile or both combined with bitwise OR otherwise.
					cellTypes |= RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.MappingFile;
				}
				if (isLocationInDataSheetFile)
				{
					cellTypes |= RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.DatasheetFile;
				}
				RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes returnValue = cellTypes;
				#region Return Tracing
				if (logger.ShouldTrace("GetRenveFenCellTypesInRange(IRange)", new[] { Tuple.Create("traceLevel", "1") }, new string[] { null }, new Object[] { returnValue }))
				{
					logger.TraceLeave("GetRenveFenCellTypesInRange(IRange)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new string[] { null }, new Object[] { returnValue });
				}
				#endregion
				return returnValue;
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("GetRenveFenCellTypesInRange(IRange)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("GetRenveFenCellTypesInRange(IRange)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
		}
		#endregion

		/// <summary>
		/// Repaints through the base control and then redraws the highlights, so a forced refresh
		/// shows them as OnPaint does.
		/// </summary>
		public override void Refresh()
		{
			// WorkbookControl.Refresh()
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("Refresh()", new[] { Tuple.Create("traceLevel", "1") }, null, null))
			{
				logger.TraceEnter("Refresh()", new[] { Tuple.Create("traceLevel", "1") }, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				base.Refresh();
				DrawWorkBookGraphicHighlights();
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("Refresh()", new[] { Tuple.Create("traceLevel", "1") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("Refresh()", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("Refresh()", new[] { Tuple.Create("traceLevel", "1") }, null, null)) {
				logger.TraceLeave("Refresh()", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}

		#region helper methods for drawing
		/// <summary>
		/// Builds a closed path with quarter-circle corners. The radius is capped at half the
		/// bounds height and then doubled to size the arc box: for a 100 by 20 rectangle and radius
		/// 15 the value is capped to 10, each arc box is 20 by 20, and the short sides become full
		/// half circles. Only the height sets the cap, not the width. The caller owns the returned
		/// GraphicsPath.
		/// </summary>
		public GraphicsPath RoundedRect(Rectangle bounds, int radius)
		{
			// WorkbookControl.RoundedRect(Rectangle, Int32)
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "bounds", "radius" }, new Object[] { bounds, radius }))
			{
				logger.TraceEnter("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "bounds", "radius" }, new Object[] { bounds, radius });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				var diameter = radius;
				// Integer division applies, so a height of 21 gives a cap of 10.
				if (diameter > bounds.Height / 2)
				{
					diameter = bounds.Height / 2;
				}
				var fDiameter = diameter * 2;
				var arcSize = new Size(fDiameter, fDiameter);
				var arc = new Rectangle(bounds.Location, arcSize);
				var path = new GraphicsPath();

				// A zero radius would give zero-sized arc boxes, so the plain rectangle is
				// returned instead; the check uses the radius passed in, not the capped value.
				if (radius == 0)
				{
					path.AddRectangle(bounds);
					GraphicsPath rectanglePath = path;
					#region Return Tracing
					if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, new string[] { null }, new Object[] { rectanglePath }))
					{
						logger.TraceLeave("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new string[] { null }, new Object[] { rectanglePath });
					}
					#endregion
					return rectanglePath;
				}

				// top left arc
				path.AddArc(arc, 180, 90);

				// top right arc
				arc.X = bounds.Right - fDiameter;
				path.AddArc(arc, 270, 90);

				// bottom right arc
				arc.Y = bounds.Bottom - fDiameter;
				path.AddArc(arc, 0, 90);

				// bottom left arc 
				arc.X = bounds.Left;
				path.AddArc(arc, 90, 90);

				// Closing the figure adds the left edge from the bottom-left arc back to the start
				// of the first arc.
				path.CloseFigure();
				GraphicsPath roundedPath = path;
				#region Return Tracing
				if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, new string[] { null }, new Object[] { roundedPath }))
				{
					logger.TraceLeave("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new string[] { null }, new Object[] { roundedPath });
				}
				#endregion
				return roundedPath;
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("RoundedRect(Rectangle, Int32)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
		}
		#endregion

		#region AddAttachmentsBasic
		/// <summary>
		/// Opens the basic attachments dialog for the active cell and saves the workbook once the
		/// modal dialog closes.
		/// </summary>
		private void OpenAttachmentWindowBasic()
		{
			// WorkbookControl.OpenAttachmentWindowBasic()
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("OpenAttachmentWindowBasic()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
			{
				logger.TraceEnter("OpenAttachmentWindowBasic()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				// Autosave is suspended for the whole dialog and is turned back on after
				// SaveAndUpdateValues. If anything throws, SuspendAutoSave is reset before rethrowing.
				SuspendAutoSave = true;
				// The active cell is read under the view's lock, which is released before the
				// workbook set lock is taken, so the two locks are never held together here.
				wbMain.GetLock();
				IRange selectedCell = wbMain.ActiveCell;
				wbMain.ReleaseLock();
				wbMain.ActiveWorkbookSet.GetLock();
				try
				{
					// The dialog gets the attachment utilities, the selected cell, the lock info
					// and the workbook ID, and links back to this control through LinkedWindow.
					_addAttachmentBasic = new AddAttachmentsBasic(_workbookAttachmentUtils, selectedCell, LockInfo, WorkBookID) { LinkedWindow = this };
					// ShowDialog blocks until the dialog closes, and the workbook set stays locked
					// the whole time; the finally block releases that lock even if the dialog
					// throws.
					_addAttachmentBasic.ShowDialog();
				}
				finally
				{
					wbMain.ActiveWorkbookSet.ReleaseLock();
				}

				// Saving runs only after the workbook set lock has been released.
				SaveAndUpdateValues();
				SuspendAutoSave = false;
			}
			catch (Exception exception)
			{
				SuspendAutoSave = false;
				#region Error Tracing
				if (logger.ShouldTrace("OpenAttachmentWindowBasic()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new Object[] { exception }))
				{
					logger.TraceLeave("OpenAttachmentWindowBasic()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("OpenAttachmentWindowBasic()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
			{
				logger.TraceLeave("OpenAttachmentWindowBasic()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}
		/// <summary>
		/// The menu handler only delegates to SaveNewAttachmentData, which the full server save
		/// also calls.
		/// </summary>
		private void saveAttachmentsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// WorkbookControl.saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new Object[] { sender, e }))
			{
				logger.TraceEnter("saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new Object[] { sender, e });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				SaveNewAttachmentData();
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
				logger.TraceLeave("saveAttachmentsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}

		/// <summary>
		/// Pushes the attachment changes held by the attachment utilities to the server; any
		/// failure is logged and rethrown to the caller.
		/// </summary>
		private void SaveNewAttachmentData()
		{
			// WorkbookControl.SaveNewAttachmentData()
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("SaveNewAttachmentData()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
			{
				logger.TraceEnter("SaveNewAttachmentData()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				_workbookAttachmentUtils.SaveToServer();
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("SaveNewAttachmentData()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("SaveNewAttachmentData()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("SaveNewAttachmentData()", new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
				logger.TraceLeave("SaveNewAttachmentData()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}
		#endregion


		/// <summary>
		/// The parameter shadows the control's wbMain field, so every use of wbMain inside this
		/// method refers to the view passed in. The steps form one sequence: prepare the workbook,
		/// serialize it, post it, clear the modified state, then refresh comments and mappings.
		/// </summary>
		public void ProcessSaveToServerAndUpdateCalculations(WorkbookView wbMain)
		{
			// WorkbookControl.ProcessSaveToServerAndUpdateCalculations(WorkbookView)
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("ProcessSaveToServerAndUpdateCalculations(WorkbookView)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "wbMain" }, new Object[] { wbMain }))
			{
				logger.TraceEnter("ProcessSaveToServerAndUpdateCalculations(WorkbookView)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "wbMain" }, new Object[] { wbMain });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				IWorkbook workbook = wbMain.ActiveWorkbook;
				// Debug mode is turned off for the save and turned back on at the end only if it
				// was on when the method started.
				var _adminDebugModeOld = _adminDebugMode;
				ToggleDebugMode(false);

				// This needs to occur before we save the workbook as it is an editable values on the workbook
				RenveFen.Utilities.WorkbookUtils.CreateIndexSheet(wbMain.ActiveWorkbook, ThisTaxPeriod.EndDate, false);

				// Attachments go to the server and comment anchors are written back before the
				// workbook is serialized, so the saved bytes already contain the current anchors.
				SaveNewAttachmentData();
				UpdateCommentAnchorsToController();
				// The same byte array is kept as a Base64 string in OriginalFile and posted to the
				// server, so the local copy matches what was sent.
				Byte[] originalFile = workbook.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbookMacroEnabled);
				ThisWorkbook.OriginalFile = Convert.ToBase64String(originalFile);
				// The post model names the calculation type and ID, carries the workbook bytes and
				// the lock info, and marks the workbook as not new.
				var postCalculationModel = new Dictionary<string, object>()
				{
					["CalculationType"] = this.CalculationType,
					["CalculationID"] = this.CalculationID,
					["Workbook"] = originalFile,
					["IsNew"] = false,
					["LockInfo"] = this.LockInfo
				};
				Utils.ServerPostCall<string>("Workbook/UpdateWorkbook", postCalculationModel);

				// The workbook is marked unmodified only after the server call has returned; a
				// failed post throws before this point and leaves the modified state as it was.
				workbook.IsModified = false;

				UpdateWorkbookModifiedFlag(true);

				// Comments are saved after the workbook post, for the same calculation ID.
				CommentsController.SaveAllUnsavedForPeriod(CalculationID);

				// The mapping cell list is rebuilt before mapped values are updated, so the update
				// works from the list as it stands after the save.
				LocalRefreshMappingCellList();
				UpdateMappedValuesPostSave();
				// The comment library cache for this calculation is reloaded before the comment
				// UIs are rebound.
				CommentsController.LoadedLibraries[CalculationID].ReloadCache();
				CommentsController.RebindUIsForPeriod(CalculationID);


				if (_adminDebugModeOld)
				{
					ToggleDebugMode(true);
				}
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("ProcessSaveToServerAndUpdateCalculations(WorkbookView)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("ProcessSaveToServerAndUpdateCalculations(WorkbookView)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("ProcessSaveToServerAndUpdateCalculations(WorkbookView)", new[] { Tuple.Create("traceLevel", "1") }, null, null)) {
				logger.TraceLeave("ProcessSaveToServerAndUpdateCalculations(WorkbookView)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}

		/// <summary>
		/// Checks that every datasheet defined for the workbook still has a worksheet, offers to
		/// recreate missing ones, then picks the definition of the active worksheet and updates the
		/// datasheet menu items from it.
		/// </summary>
		public void SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()
		{
			// WorkbookControl.SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
			{
				logger.TraceEnter("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, null, null);
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				// Any call made while a restore is running, including calls made during the
				// restore below, returns at once without touching menus or the current definition.
				if (RestoringDataSheets)
				{
					#region Return Tracing
					if (logger.ShouldTrace("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
					{
						logger.TraceLeave("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
					}
					#endregion
					return;
				}
				// Nothing is checked or updated while the workbook explorer is open.
				if (WorkbookExplorerIsOpen)
				{
					#region Return Tracing
					if (logger.ShouldTrace("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
					{
						logger.TraceLeave("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
					}
					#endregion
					return;
				}
				// The missing-sheet check runs only when the message has not been switched off and
				// definitions are loaded.
				if (!DoNotShowMissingDataSheetDefinitionMessage && WorkBookIntegrationDefinitions != null)
				{
					var datasheetsToRestore = new List<IntegrationDefinition>();
					var datasheetsName = "";


					wbMain.ActiveWorkbookSet.GetLock();
					try
					{
						foreach (var integrationDefinition in WorkBookIntegrationDefinitions)
						{
							// The worksheet indexer yields null for a name that is not in the
							// workbook, which marks that definition as missing.
							if (wbMain.ActiveWorkbook.Worksheets[integrationDefinition.SheetName] == null)
							{
								datasheetsToRestore.Add(integrationDefinition);

								if (datasheetsName.Length > 0)
								{
									// Names are joined with line breaks: missing sheets "Sales"
									// and "Costs" give "Sales\nCosts" in the message.
									datasheetsName += "\n";
								}

								datasheetsName += integrationDefinition.SheetName;
							}
						}
					}
					finally
					{
						// The lock is released before the message box, so the workbook set is not
						// held while the user answers.
						wbMain.ActiveWorkbookSet.ReleaseLock();
					}

					if (datasheetsToRestore.Any())
					{
						if (XtraMessageBox.Show("We were unable to find the following Datasheet(s): " +
																		Environment.NewLine + datasheetsName + Environment.NewLine +
										   "If you perhaps renamed one or more of these Datasheets, you can rename them back to restore functionality." + Environment.NewLine +
										   "-OR- By clicking 'YES' we can recreate these Datasheets.",
										   "Unable to find Datasheet(s)", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
						{
							// PopulateWorkBook below swaps in a new workbook set, so the set locked
							// here is the one released in finally.
							var lockedWorkbookSet = wbMain.ActiveWorkbookSet;
							lockedWorkbookSet.GetLock();
							RestoringDataSheets = true;
							try
							{
								SuspendAutoSave = true;
								wbMain.SuspendLayout();
								// A blank worksheet is added and named for each missing definition
								// before the helper restores their contents.
								foreach (var integrationDefinition in datasheetsToRestore)
								{
									// Add sheet
									var sheet = wbMain.ActiveWorkbook.Worksheets.Add();

									// Set name
									sheet.Name = integrationDefinition.SheetName;
								}

								// The helper's return value replaces OriginalFile, and
								// PopulateWorkBook then runs on the restored workbook.
								ThisWorkbook.OriginalFile = DataIntegrationHelper.RestoreDataSheetsFromDefinitions(datasheetsToRestore, wbMain.ActiveWorkbook);


								PopulateWorkBook();

								// The recreated sheets are new content, so the workbook is flagged
								// as modified.
								wbMain.ActiveWorkbook.IsModified = true;

								UpdateWorkbookModifiedFlag(true);

								// If anything above throws, the user is shown the error. The
								// finally block resumes layout, clears autosave suspension,
								// releases the lock and resets the restoring flag.
							}
							catch (Exception ex)
							{
								// Restore failures are shown to the user and not rethrown, so the
								// method goes on to update the menus.
								XtraMessageBox.Show("Unable to recreate the Datasheet(s): " + ex.Message,
												   "Unable to find Datasheet(s)", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							finally
							{
								wbMain.ResumeLayout();
								SuspendAutoSave = false;
								lockedWorkbookSet.ReleaseLock();
								RestoringDataSheets = false;
							}
						}
					}
				}

				// SingleOrDefault gives null when there is no match or no definitions at all, and
				// throws if two definitions share the active sheet's name, so sheet names must be
				// unique within the definitions.
				CurrentIntegrationDefinition =
					WorkBookIntegrationDefinitions?.SingleOrDefault(
						d => d.SheetName == wbMain.ActiveWorksheet.Name);

				// The datasheet actions are enabled only when the active worksheet belongs to a
				// definition.
				btnRedesignDataSheetStripMenuItem.Enabled =
				btnDeleteDataSheetStripMenuItem.Enabled =
				btnRenameDataSheetStripMenuItem.Enabled =
				btnImportIntoDataSheetStripMenuItem.Enabled =
				compareImportsToolStripMenuItem.Enabled =
					CurrentIntegrationDefinition != null;

				// With no current definition the sheet name is null and the text reads just
				// "&Redesign " and so on; the ampersand marks the menu mnemonic letter.
				btnRedesignDataSheetStripMenuItem.Text = $"&Redesign {CurrentIntegrationDefinition?.SheetName}";
				btnDeleteDataSheetStripMenuItem.Text = $"&Delete {CurrentIntegrationDefinition?.SheetName}";
				btnImportIntoDataSheetStripMenuItem.Text = $"&Import into {CurrentIntegrationDefinition?.SheetName}";
				btnRenameDataSheetStripMenuItem.Text = $"Rename {CurrentIntegrationDefinition?.SheetName}";

				// Deleting a plain worksheet is allowed only when the active worksheet has no
				// datasheet definition.
				if (CurrentIntegrationDefinition == null)
				{
					var canDelete = true;

					deleteWorksheetToolStripMenuItem.Enabled = canDelete;
				}
				else
				{
					deleteWorksheetToolStripMenuItem.Enabled = false;
				}
			}
			catch (Exception exception)
			{
				#region Error Tracing
				if (logger.ShouldTrace("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new Object[] { exception }))
				{
					logger.TraceLeave("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, null, null))
			{
				logger.TraceLeave("SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet()", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}

		/// <summary>
		/// Looks up a definition by exact, case-sensitive sheet name; returns null when definitions
		/// are not loaded or none matches, and throws if more than one matches.
		/// </summary>
		public IntegrationDefinition GetIntegrationDefinitionForWorksheet(string sheetName)
		{
			// WorkbookControl.GetIntegrationDefinitionForWorksheet(String)
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("GetIntegrationDefinitionForWorksheet(String)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "sheetName" }, new Object[] { sheetName }))
			{
				logger.TraceEnter("GetIntegrationDefinitionForWorksheet(String)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "sheetName" }, new Object[] { sheetName });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				IntegrationDefinition returnValue = WorkBookIntegrationDefinitions?.SingleOrDefault(d => d.SheetName == sheetName);
				#region Return Tracing
				if (logger.ShouldTrace("GetIntegrationDefinitionForWorksheet(String)", new[] { Tuple.Create("traceLevel", "1") }, new string[] { null }, new Object[] { returnValue }))
				{
					logger.TraceLeave("GetIntegrationDefinitionForWorksheet(String)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new string[] { null }, new Object[] { returnValue });
				}
				#endregion
				return returnValue;
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("GetIntegrationDefinitionForWorksheet(String)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("GetIntegrationDefinitionForWorksheet(String)", new[] { Tuple.Create("traceLevel", "1") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
		}

		/// <summary>
		/// Toggles whether highlight icons are shown and stores the choice in the user's personal
		/// settings.
		/// </summary>
		private void showIconsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// WorkbookControl.showIconsToolStripMenuItem_Click(Object, EventArgs)
			long traceStartTime = 0;
			#region Arguments Tracing
			if (logger.ShouldTrace("showIconsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new Object[] { sender, e }))
			{
				logger.TraceEnter("showIconsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new Object[] { sender, e });
				traceStartTime = Stopwatch.GetTimestamp();
			}
			#endregion
			try
			{
				_showHighlightIconsOption = !_showHighlightIconsOption;
				// The check mark is synced to the new value so the menu always shows the current
				// state.
				showIconsToolStripMenuItem.Checked = _showHighlightIconsOption;
				// Invalidating the workbook view makes it repaint with the new icon setting.
				wbMain.Invalidate();

				// The setting is persisted after the repaint is requested, so the choice carries
				// over to later sessions.
				SaveUserPersonalSettings();
			} catch (Exception exception) {
				#region Error Tracing
				if (logger.ShouldTrace("showIconsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new Object[] { exception })) {
					logger.TraceLeave("showIconsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exception });
				}
				#endregion
				throw;
			}
			#region Return Tracing
			if (logger.ShouldTrace("showIconsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, null, null)) {
				logger.TraceLeave("showIconsToolStripMenuItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, traceStartTime, Stopwatch.GetTimestamp(), null, null);
			}
			#endregion
		}

	}

}
