using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Model;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;
using Serilog.Formatting.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data.Entity;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CellRange = DevExpress.Spreadsheet.CellRange;

namespace RenveFen.Logic
{
    /// <summary>
    /// We are writing this new class, WorkbookLogic, to segregate how we work with workbooks.
    /// With RenveFen, we were working through a mix of manipulating the database and the UI.  
    /// The deciding factor for creating this class was when we needed to work with workbook manipulation 
    /// independent of the user interface, which we needed to do so before opening worksheet reports
    /// after a merge has taken place (used in the Review Integrity web step)
    /// 
    /// This class will contain any shared logic for working with workbooks, including importing them, 
    /// setting them, and importing merges with them.
    /// In the continuing architecture of RenveFen, this class will be notably seperate from the UI
    /// and the API layer.
    /// 
    /// Ideally, all methods should return something meaningful and the caller is responsible
    /// for wiring off any events and handling errors.
    /// </summary>
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// This method will await for AccessLogic.GetLockOrFail, then
        /// it will begin importing a merge using the specified parameters, then using
        /// SetWorksheetReport and UpdateAllMappingsAndRecalculate.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="lockInfo"></param>
        public static async Task ImportWorksheetReport(IRenveFenDbContext db, int calculationID, string calculationType, int companyID, int worksheetRow, string reportName, string rowFilterSheetName, WorksheetReport newWorksheetReport,
                                                       string newSelectedRows, List<string[]> leftFileLines, List<string[]> modifiedRightFileLines = null, List<string> deletedKeysToKeep = null, Dictionary<string, int> classifierAllocation = null, LockInfo lockInfo = null)
        {
            // The lock is taken before any progress is reported or the workbook is touched; if it
            // fails, nothing below runs.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            WaitOperationUpdateChannel updateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

            // Six steps in total; each UpdateTask call below passes its step number, from 1 to 6.
            var task = WaitOperationUpdateChannel.CreateMeasuredTask("Importing worksheet report...", 6);
            await updateChannel.SendUpdateAsync(task);

            try
            {
                // Making this task the ambient parent lets progress reported inside the calls
                // below nest under it.
                WaitOperationUpdateChannel.SetAmbientParentTask(task);
                await updateChannel.SendUpdateAsync(task.UpdateTask("Preparing merged workbook...", 1));

                // First, we are going to handle importing the merge, that involves
                // importing the merge and rendering the updated workbook.
                RenderedWorkbookContainer returnedRenderedWorkbook =
                    await ImportMergedReport(db, calculationType, calculationID, null, worksheetRow, rowFilterSheetName, null, newWorksheetReport, newSelectedRows,
                       leftFileLines, modifiedRightFileLines, deletedKeysToKeep);

                await updateChannel.SendUpdateAsync(task.UpdateTask("Recalculating workbook formulas...", 2));
                // Formulas are recalculated before the rendered workbook is handed to
                // SetWorksheetReport, so it works with current values rather than those left from
                // the merge.
                returnedRenderedWorkbook.RenderedWorkbook.Calculate();

                await updateChannel.SendUpdateAsync(task.UpdateTask("Serializing workbook...", 3));

                // We need to do something special, we have to create a new ReportWorksheet for the SetWorksheetReport.
                var newReportWorksheet = new ReportWorksheet() { Sheet = rowFilterSheetName, ReportName = reportName };

                await updateChannel.SendUpdateAsync(task.UpdateTask("Updating worksheet report structure...", 4));

                // Direct call as we are in the logic layer, the callee will handle any events as necessary
                await SetWorksheetReport(
                    db,
                    companyID,
                    calculationType,
                    calculationID,
                    worksheetRow,
                    worksheetReport: newWorksheetReport,
                    rw: newReportWorksheet,
                    workbook: returnedRenderedWorkbook,
                    classifierAllocation: classifierAllocation,
                    lockInfo: lockInfo
                    );

                await updateChannel.SendUpdateAsync(task.UpdateTask("Refreshing mappings and references...", 5));

                // Runs after SetWorksheetReport so the mappings are refreshed against the updated
                // report structure.
                await UpdateAllMappingsAndRecalculate(db, calculationType, calculationID, lockInfo: lockInfo);
                await updateChannel.SendUpdateAsync(task.UpdateTask("Worksheet report import complete...", 6));
            }
            finally
            {
                // A nested task returns the ambient parent to its own parent so an enclosing
                // operation keeps reporting; a top-level task clears it. This runs even when a
                // step throws.
                if (task.ParentTask != null)
                {
                    WaitOperationUpdateChannel.StepUpAmbientParentTask();
                } else
                {
                    WaitOperationUpdateChannel.ClearAmbientParentTask();
                }
                await updateChannel.ClearTaskAsync(task);
            }

            // A one-off screen lock is released only after a successful import; if any step
            // throws, this line is never reached and the lock stays held.
            if (lockInfo != null && lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }

        /// <summary>
        /// This method will try to remove mapping rows (by setting the cell value to "EMPTY"), with the assumption
        /// that the renderedworkbook contains the proper workbook using GetHiddenMappingWorksheet.
        /// 
        /// This method removes the given mappings from the database and saves the renderedworkbook
        /// through WorkbookCacheHelper; the caller is responsble for retrieving a lock beforehand.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="workbook"></param>
        /// <param name="missingMappings"></param>
        private async static Task RemoveMappingRows(IRenveFenDbContext db, RenderedWorkbookContainer workbook, List<CellRange> missingMappings, List<WorksheetMapping> missingRenveFenMappings, int userID)
        {
                // The hidden mapping worksheet is unprotected only for the blanking loop and
                // protected again right after, so the cell writes below can succeed.
                var mappingWorksheetName = WorkbookUtils.GetHiddenMappingWorksheet(workbook.RenderedWorkbook);
                WorkbookUtils.UnprotectSheet(mappingWorksheetName);
                // Work by descending order, so we're removing the later listed ones first
                for (var index = missingMappings.Count - 1; index >= 0; index--)
                {
                    CellRange missingMapping = missingMappings[index];
                    // Both the first and second cells of each mapping range are overwritten with
                    // "EMPTY"; the rows stay in place, so no later range shifts.
                    missingMapping[0, 0].Value = "EMPTY";
                    missingMapping[0, 1].Value = "EMPTY";
                }

                WorkbookUtils.ProtectSheet(mappingWorksheetName, WorksheetProtectionPermissions.Default);

                // Deleting the stored records goes through the same context that
                // SaveUpdatedRenderedWorkbookAsync receives, so the workbook save and the record
                // removals are handed to that one context together.
                missingRenveFenMappings.Select(missing => missing).ToList().ForEach(x => db.WorksheetMapping.Remove(x));

                // Saving comes last, after the sheet is protected again, so the stored workbook
                // keeps its protection.
                await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, workbook, userID);
            
        }
    }
}
