using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
	public static partial class WorkbookLogic
	{
		public static async Task DeleteMapping(IRenveFenDbContext db, long mappingID, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo:lockInfo);
			try
			{
				WorksheetMapping mapping = DatabaseSelector.TrackWorksheetMapping(db, mappingID);
				if(mapping.CalculationID != 0) db.WorksheetMapping.Remove(mapping);
				LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);

				await db.SaveChangesAsync();
			}
			finally
			{
				// A once-off lock is released even when the delete fails.
				if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
			}
		}

		public static async Task DeleteMappingNew(IRenveFenDbContext db, long CalcID, long mappingID, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo:lockInfo);
			try
			{
				var mappings = await db.WorksheetMapping.Where(z => z.CalculationID == CalcID && z.WorksheetRow == mappingID).ToListAsync();
				if(mappings != null)
					foreach(var mapping in mappings)
					{
						db.WorksheetMapping.Remove(mapping);
						LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
					} 

				// All removals are saved together, so no removal stays saved if the save fails.
				await db.SaveChangesAsync();
			}
			finally
			{
				if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
			}
		}
#if NOT_YET_COMPILING // written for another workbook cache: RenderedWorkbookCache.Instance (container.Workbook/SavedWorkbook/MarkAsDirty), Sheets.RowType, FindRowsWithType, UpdateTotalRows and a disposable WaitOperationUpdateChannel(string) with Description/Update exist nowhere; no caller
		public static async Task DeleteMergedReport(IRenveFenDbContext db, int mergedReportId, List<int> rowsToDelete, string sheetName, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo:lockInfo);

			using(var update = new WaitOperationUpdateChannel($"Deleting" + sheetName))
			{
				update.Description = $"Sheet {sheetName}, Mapping {mergedReportId}, Rows {rowsToDelete.Count}";

				try
				{
					var container = RenderedWorkbookCache.Instance.Get(lockInfo.Screen + sheetName, lockInfo, db);
					var set = new HashSet<int>(rowsToDelete);

					Worksheet publicSheet = container.Workbook.Worksheets[sheetName];
					// The public workbook must hold the sheet; the saved workbook is not checked
					// the same way.
					if(publicSheet == null) throw new Exception("You selected a sheet that is not available!");

					Worksheet sourceSheet = container.SavedWorkbook.Worksheets[sheetName];

					// Rows whose type cell is zero carry no type and add nothing to the list of
					// rows to delete.
					List<int> types =
						rowsToDelete.Select(row => (int)publicSheet.Rows[row].Cells[Sheets.RowType].Value.NumericValue)
							.Where(indent => indent != 0).ToList();

					// Only rows of the collected types that were also in the requested selection
					// are kept; rows of the same type outside the selection stay.
					List<int> linkedRows =
						types.SelectMany(type => FindRowsWithType(publicSheet, type: (int)type))
							.Where(row => row != null && set.Contains((int)row))
							.ToList();

					using(publicSheet.BeginUpdate())
					{
						FormulaCalculation formulaCalculation = publicSheet.DataContext.FormulaCalculation;
						// The previous setting is saved here and restored after the deletions, so
						// the sheet keeps its own dependency mode.
						bool oldCalculationValue = formulaCalculation.AutomaticDependencyChainUpdate;
						formulaCalculation.AutomaticDependencyChainUpdate = true;
						// Rows are deleted from the highest index down so that each deletion
						// leaves the indices of the rows still to be deleted unchanged; ascending
						// order would shift them and remove the wrong rows.
						foreach(int row in linkedRows.OrderByDescending(i => i))
						{
							// A row index outside the sheet is skipped rather than deleted, so a
							// stale index in the list does not throw.
							if(row >= 0 && row < publicSheet.Rows.Count) publicSheet.Rows[row].Delete();
						}

						formulaCalculation.DelayDependencyUpdateTillAllCellsLoaded();
						formulaCalculation.AutomaticDependencyChainUpdate = oldCalculationValue;
					}

					using(sourceSheet.BeginUpdate())
					{
						FormulaCalculation formulaCalculation = sourceSheet.DataContext.FormulaCalculation;
						bool oldCalculationValue = formulaCalculation.AutomaticDependencyChainUpdate;
						formulaCalculation.AutomaticDependencyChainUpdate = true;
						// Uses the same descending order and row list as the public sheet so that
						// both workbooks keep matching row positions.
						foreach(int row in linkedRows.OrderByDescending(i => i))
						{
							if(row >= 0 && row < sourceSheet.Rows.Count) sourceSheet.Rows[row].Delete();
						}

						formulaCalculation.DelayDependencyUpdateTillAllCellsLoaded();
						formulaCalculation.AutomaticDependencyChainUpdate = oldCalculationValue;
					}
				

					// Total rows are refreshed on every sheet of both workbooks, not only the
					// edited one.
					foreach(DevExpress.Spreadsheet.Worksheet sheet in container.Workbook.Worksheets) UpdateTotalRows(sheet);
					foreach(DevExpress.Spreadsheet.Worksheet sheet in container.SavedWorkbook.Worksheets) UpdateTotalRows(sheet);
					container.MarkAsDirty();

					update.Update(0.5);

					//Perform delete in database
					List<int> rows = await db.WorksheetMapping.Where(w => linkedRows.Contains(w.WorksheetRow) && w.CalculationID == mergedReportId).Select(w => w.WorksheetRow).ToListAsync();
					if(rows.Count > 0)
					{
						update.Description = $"from {sheetName}, performing the actual delete action on {rows.Count} rows";

						// Only mappings of this merged report for the deleted rows are removed, in
						// one save.
						db.WorksheetMapping.RemoveRange(db.WorksheetMapping.Where(w => rows.Contains(w.WorksheetRow) && w.CalculationID == mergedReportId));
						await db.SaveChangesAsync();
					}


					update.Update(1);
				}
				finally
				{
					if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}
#endif
	}
}
