using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.DTO;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities.WorkbookAttachments;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Sets a mapping's percentage under the caller's lock, saves it, then reruns the mapping
        /// update so dependent data reflects the new value.
        /// </summary>
        public static async Task UpdateMappingPercentage(IRenveFenDbContext db, long mappingID, decimal percentage, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if it cannot be obtained the finally
            // block never releases a lock this call does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var mapping = DatabaseSelector.TrackWorksheetMapping(db, mappingID);

                LogLogic.LogChange(db.TransactionID, mapping.WorksheetMappingID, lockInfo.UserID, mapping, (x) =>
                {
                    // Stored as the percentage itself (100 = the whole value), the way the mapping
                    // readers (WorkbookLogic.UpdateAllCalcMappings/WorkbookLogic.UpdateAllProvMappings) apply WorksheetMapping.Percentage.
                    mapping.Percentage = percentage;
                });

                // Saved before UpdateMapping so that it reads the new percentage.
                await db.SaveChangesAsync();

                await WorkbookLogic.UpdateMapping(db, mappingID, lockInfo);
            }
            finally
            {
                // A once-off lock is released even when the save or the update throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// This method updates an existing Workbook and informs the application that it has changed
        /// </summary>
        public static async Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId, RenderedWorkbookContainer workbook, bool isNewWorkbook, LockInfo lockInfo)
        {
            await UpdateWorkbook(db,
                    calculationType,
                    calculationId,
                    workbook,
                    isNewWorkbook,
                    String.Empty,
                    null, null, null,
                    lockInfo);
        }

        /// <summary>
        /// This method updates an existing Workbook and informs the application that it has changed
        /// </summary>
        public static async Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId, RenderedWorkbookContainer workbook, bool isNewWorkbook, string actionLogBlock, LockInfo lockInfo)
        {
            await UpdateWorkbook(db,
                    calculationType,
                    calculationId,
                    workbook,
                    isNewWorkbook,
                    actionLogBlock,
                    null, null, null,
                    lockInfo);
        }

        /// <summary>
        /// This method updates an existing Workbook and informs the application that it has changed
        /// </summary>
        public static async Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId, Byte[] workbookData, bool isNewWorkbook, string actionLogBlock, List<WBAttachmentTransport> attachmentData, List<int> integrationDefinitionsToDelete, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate, LockInfo lockInfo)
        {
            var wb = await db.WorkbookCache.CreateRenderedWorkbookFromBytes(calculationType, calculationId, workbookData);

            await UpdateWorkbook(db,
                    calculationType,
                    calculationId,
                    wb,
                    isNewWorkbook,
                    actionLogBlock,
                    attachmentData,
                    integrationDefinitionsToDelete,
                    integrationDefinitionsToUpdate,
                    lockInfo);
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateWorkbook.cs
        /// <summary>
        /// This method updates an existing Workbook and informs the application that it has changed
        /// </summary>
        public static async Task UpdateWorkbook(IRenveFenDbContext db, string calculationType, int calculationId, RenderedWorkbookContainer wb, bool isNewWorkbook, string actionLogBlock, List<WBAttachmentTransport> attachmentData, List<int> integrationDefinitionsToDelete, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate, LockInfo lockInfo)
        {
            // The action header is opened before any checks, so every later EnterState and
            // file-write entry is tied to its ID.
            var provHeader = await LogLogic.BeginAction(db, calculationId, calculationType, "UpdateWorkbook - " + actionLogBlock);

            var provHeaderID = provHeader.ProvHeaderID;
            // Binds the log ID and calculation type to this transaction, so log entries written
            // deeper in the call chain carry them.
            ProvLogService.SetLogID(db.TransactionID, provHeaderID);
            ProvLogService.SetCalType(db.TransactionID, calculationType);

            // Rejects a workbook rendered for a different module before anything is read or
            // written.
            if (wb.ModuleDef.ModuleName != calculationType)
                throw new Exception("Data Integrity Failed in UpdateWorkbook, potentially caused by opening a CompanySpecific calc in the incorrect module - Recalculate Year End, and try again.");

            var calIDAsKey = calculationId.ToString();
            var sh = db.ShortDescriptions.Select(x => x);
            var lang = await DatabaseSelector.Lang();
            var isLocked = false;
            var mergedReports = new List<MergedReport>();

            // ARRTS, CESA and MCR take their lock flag from their own compile record. When that
            // record is tied to a TriBert, they also load its merged reports that have
            // ProcessedData. A missing compile record throws.
            if (calculationType == GlobalVariables.ModuleArrts)
            {
                var arrts = await db.ARRTSPrepCompiles.GetAsync(calculationId);
                if (arrts == null)
                    throw new Exception("ARRTSPREP Record could not be found");
                else
                    isLocked = arrts.IsLocked;
                if (arrts.TriBertLockID != null)
                {
                    // Checked first so that a dangling TriBertLockID fails with a clear message
                    // instead of inside GetByID.
                    if (!db.TriBerts.Any(x => x.TriBertID == arrts.TriBertLockID))
                        throw new Exception("TriBert could not be found");

                    var tribert = db.TriBerts.GetByID((long)arrts.TriBertLockID);
                    mergedReports = await tribert.MergedReports.Where(x => x.ProcessedData != null).ToListAsync();
                }
            }
            else if (calculationType == GlobalVariables.ModuleCesa)
            {
                var cesa = await db.CESACompiles.GetAsync(calculationId);
                if (cesa == null)
                    throw new Exception("CESA Record could not be found");
                else
                    isLocked = cesa.IsLocked;
                if (cesa.TriBertLockID != null)
                {
                    if (!db.TriBerts.Any(x => x.TriBertID == cesa.TriBertLockID))
                        throw new Exception("TriBert could not be found");

                    var tribert = db.TriBerts.GetByID((long)cesa.TriBertLockID);
                    mergedReports = await tribert.MergedReports.Where(x => x.ProcessedData != null).ToListAsync();
                }
            }
            else if (calculationType == GlobalVariables.ModuleMcr)
            {
                var mcr = await db.MCRCompiles.GetAsync(calculationId);
                if (mcr == null)
                    throw new Exception("MCR Record could not be found");
                else
                    isLocked = mcr.IsLocked;
                if (mcr.TriBertLockID != null)
                {
                    if (!db.TriBerts.Any(x => x.TriBertID == mcr.TriBertLockID))
                        throw new Exception("TriBert could not be found");

                    var tribert = db.TriBerts.GetByID((long)mcr.TriBertLockID);
                    mergedReports = await tribert.MergedReports.Where(x => x.ProcessedData != null).ToListAsync();
                }
            }
            else
            {
                // Other modules read the lock from the calculation itself and submit a once-off
                // lock here.
                isLocked = DatabaseSelector.IsCalcLocked(db, calculationId);
                if (lockInfo.OnceOff)
                    LockLogic.SubmitOnceOffLock(db, lockInfo);
            }

            // When the calculation is locked, nothing in the workbook or database is changed. The
            // action is still ended below.
            if (!isLocked)
            {
                WorkbookLogic.DeleteIntegrationDefinitionDataWhereAppropriate(db, wb, integrationDefinitionsToDelete, integrationDefinitionsToUpdate, lockInfo);
                if (lockInfo.OnceOff)
                    await LockLogic.GetScreenLock(db, lockInfo, false);

                // Sheet-name repair runs only when there is more than one defined name. Null names
                // and names without a reference are skipped.
                if (wb.Workbook.DefinedNames.Count > 1)
                {
                    for (var i = 0; i < wb.Workbook.DefinedNames.Count; i++)
                    {
                        if (wb.Workbook.DefinedNames[i] != null && wb.Workbook.DefinedNames[i].Reference != null)
                        {
                            var d = wb.Workbook.DefinedNames[i];
                            wb.Workbook.DefinedNames[i].Reference = d.Reference.ReplaceWrongSheetNameDefinition(d.Name);
                        }
                    }
                }

                /*
                    Can't just loop trhough the wb.Worksheets since all procedures are created with winprocsheet
                    so the oWB.Worksheets.GetByName(sheet.Name) is used to get the correct sheet between winprocsheet and Table sheet
                    */
                var vm = new ValidationMasksContainer(wb.ModuleDef);
                if (vm.ValidationMasks != null && vm.ValidationMasks.Any())
                {
                    foreach (var m in vm.ValidationMasks)
                    {
                        foreach (var s in m.Sheets)
                        {
                            // Sheets whose mask has no formula cells are skipped, as are mask
                            // sheets with no matching worksheet.
                            if (!s.Cells.Any(x => x.IsFormula))
                                continue;

                            var wbSheet = wb.Workbook.Worksheets.GetByName(s.Name);
                            if (wbSheet == null)
                                continue;
                            var changedSt = new List<string>();
                            foreach (var c in s.Cells.Where(x => x.IsFormula))
                            {
                                if (m.MultipleCellsCanContainDefault == false)
                                {
                                    // When one default value per mask is expected, each formula
                                    // cell's calculated value is collected once per sheet. This
                                    // happens before the cell's name is cleared on the next line.
                                    if (changedSt.Contains(wbSheet.GetCalculatedCellValue(c.CellReference).ToString()) == false)
                                        changedSt.Add(wbSheet.GetCalculatedCellValue(c.CellReference).ToString());
                                }
                                wbSheet.Rows.GetSet(c.CellReference).Name = null;
                            }

                            // Copy array formulas to fix May up formula issue
                            var validationSheet = m.Sheets.FirstOrDefault(x => x.Name == wbSheet.Name);
                            if (validationSheet == null)
                                continue;

                            var sheetCells = validationSheet.Cells.Where(x => x.IsFormula && !string.IsNullOrEmpty(x.AF));

                            foreach (var cell in sheetCells)
                            {
                                if (!cell.IsFormula || string.IsNullOrEmpty(cell.AF) || cell.IsVolatile)
                                    continue;

                                var oldCell = wbSheet.Cells[cell.CellReference];
                                oldCell.SetArrayFormula(cell.AF, new CellRange(oldCell, cell.AFRangeSize));
                                // The mask cell is flagged so that the array formula is not
                                // applied again if the same mask sheet is met again.
                                cell.IsVolatile = true;
                            }

                            // UsedValues is replaced on every sheet of the mask, not added to.
                            if (m.MultipleCellsCanContainDefault == false)
                                m.UsedValues = changedSt.ToArray();
                        }
                    }
                }
                var vMasks = new CalculationMaskContainer(wb.ModuleDef);

                // Load existing procroutine data sets from the workbook
                var integrationDefinitionDataSheetContainer = await WorkbookLogic.BuildIntegrationDefinitionDataSheetContainerFromCalculationContainer(db, wb);

                // Calculation masks restore each array formula over its stored range size, then
                // rewrite the cell formula with a leading "=".
                if (vMasks.CalculationMasks != null && vMasks.CalculationMasks.Any())
                {
                    foreach (var mskSheet in vMasks.CalculationMasks.Select(x => x.Sheets))
                    {
                        foreach (var ms in mskSheet.Select(x => x))
                        {
                            if (!ms.Cells.Any())
                                continue;

                            var wbSheet = wb.Workbook.Worksheets.GetByName(ms.Name);
                            if (wbSheet == null)
                                continue;

                            var sheetCells = ms.Cells;

                            // Restore array formulas to fix May up formula issue
                            foreach (var cell in sheetCells.Where(x => x.IsFormula && !string.IsNullOrEmpty(x.AF)))
                            {
                                if (!cell.IsFormula || string.IsNullOrEmpty(cell.AF))
                                    continue;

                                var oldCell = wbSheet.Cells[cell.CellReference];
                                oldCell.SetArrayFormula(cell.AF, new CellRange(oldCell, cell.AFRangeSize));
                                // A formula without "=" gets one prefixed, e.g. "SUM(A1:A3)"
                                // becomes "=SUM(A1:A3)".
                                oldCell.Formula = cell.Formula.Contains("=") ? cell.Formula : "=" + cell.Formula;
                            }
                        }
                    }
                }

                /*
                    It is only necessary to save the cached value of the workbook every so often.We are not going to be using any 3rd party programmes opening the workbook and looking at the value. 
                    These are only to be ued by the XSL sheets and should therefor save speed
                */
                if (calculationType == GlobalVariables.ModuleArrts || calculationType == GlobalVariables.ModuleCesa)
                {
                    // ARRTS clears the cache only when the ID is a multiple of 100 (300 clears,
                    // 301 does not). CESA clears it on multiples of 10. Every other module clears
                    // it on each save.
                    if (calculationType == GlobalVariables.ModuleArrts)
                    {
                        if (calculationId % 100 == 0)
                            wb.Workbook.ClearCache();
                    }
                    else
                    {
                        if (calculationId % 10 == 0)
                            wb.Workbook.ClearCache();
                    }
                }
                else
                {
                    wb.Workbook.ClearCache();
                }

                if (calculationType == GlobalVariables.ModuleMcr || calculationType == GlobalVariables.ModuleArrts || calculationType == GlobalVariables.ModuleCesa)
                {
                    // Static items of merged reports are refreshed only for MCR, and only when the
                    // TriBert supplied reports.
                    if (mergedReports != null && mergedReports.Any() && calculationType == GlobalVariables.ModuleMcr)
                    {
                        await LogLogic.EnterState(db, provHeader, "UpdateMergedReportStaticRelatedItems");
                        await WorkbookLogic.UpdateMergedReportStaticRelatedItems(db, wb, mergedReports, sh, lang);
                    }

                    await LogLogic.EnterState(db, provHeader, "WorkbookManipulation.SyncCalculationMaskExtraCellReplicationColumnValues");

                    // Extra-cell replication values are synced before the XML or CSV is built, so
                    // the stored data includes them.
                    await WorkbookManipulation.SyncCalculationMaskExtraCellReplicationColumnValues(wb.Workbook, vMasks, lockInfo);

                    await LogLogic.EnterState(db, provHeader, "Writing to MCR_Compiled");
                    if (calculationType == GlobalVariables.ModuleArrts || calculationType == GlobalVariables.ModuleCesa)
                    {
                        //Save main XML file
                        var arrts = calculationType == GlobalVariables.ModuleArrts ? await db.ARRTSPrepCompiles.GetAsync(calculationId) : null;
                        var cesa = calculationType == GlobalVariables.ModuleCesa ? await db.CESACompiles.GetAsync(calculationId) : null;
                        var mcr = calculationType == GlobalVariables.ModuleMcr ? await db.MCRCompiles.GetAsync(calculationId) : null;

                        if (calculationId == 0 && wb.ModuleDef.ModuleName == GlobalVariables.ModuleMcr && mcr != null)
                        {
                            string csvMcrData = await Mcr.CreateCompiledCsvData(calculationId, wb, 0);
                            mcr.MergedData = csvMcrData;
                        }
                        else
                        {
                            // The file name is the calculation type plus "_" and either 0 or the
                            // value of the first cell (row 0, column 0), e.g. a type plus "_0"
                            // when calculationId is 0.
                            var data = new { FileData = Utilities.ExportAssembly.XmlManipulation.XmlManipulation.GetXmlFileAsByteArray(wb.Workbook, 1, calculationType), FileName = calculationType + "_" + (calculationId == 0 ? calculationId.ToString() : RenveFen.Utilities.Spreadsheets.TX.GetCellByRowAndColumn(wb.Workbook, 0, 0).Value) };

                            long id = 0;
                            // id is used only as the logged record ID in LogFileWrite.
                            switch (wb.ModuleDef.ModuleName)
                            {
                                case GlobalVariables.ModuleArrts:
                                    id = arrts.ARRTSPrepCompiledID;
                                    break;
                                case GlobalVariables.ModuleCesa:
                                    id = cesa.CESACompiledID;
                                    break;
                                case GlobalVariables.ModuleMcr:
                                    id = mcr.MCRCompiledID;
                                    break;
                            }

                            // Each branch logs the file write and then assigns the XML bytes to
                            // whichever compile record was loaded.
                            if (arrts != null)
                            {
                                if (cesa != null)
                                {
                                    if (mcr != null)
                                    {
                                        //error - mcr, cesa and arrts should never be all set...
                                    }
                                    else
                                    {
                                        ProvLogService.LogFileWrite(data.FileName, (int)id, db.TransactionID, calculationType, "MergedData", provHeaderID);
                                        cesa.MergedData = data.FileData;
                                    }
                                }
                                else
                                {
                                    if (mcr != null)
                                    {
                                        ProvLogService.LogFileWrite(data.FileName, (int)id, db.TransactionID, calculationType, "MergedData", provHeaderID);
                                        arrts.MergedData = data.FileData;
                                    }
                                    else
                                    {
                                        ProvLogService.LogFileWrite(data.FileName, (int)id, db.TransactionID, calculationType, "MergedData", provHeaderID);
                                        arrts.MergedData = data.FileData;
                                    }
                                }
                            }
                            else
                            {
                                if (cesa != null)
                                {
                                    if (mcr != null)
                                    {
                                        ProvLogService.LogFileWrite(data.FileName, (int)id, db.TransactionID, calculationType, "MergedData", provHeaderID);
                                        mcr.MergedData = data.FileData;
                                    }
                                    else
                                    {
                                        ProvLogService.LogFileWrite(data.FileName, (int)id, db.TransactionID, calculationType, "MergedData", provHeaderID);
                                        cesa.MergedData = data.FileData;
                                    }
                                }
                                else if (mcr != null)
                                {
                                    ProvLogService.LogFileWrite(data.FileName, (int)id, db.TransactionID, calculationType, "MergedData", provHeaderID);
                                    mcr.MergedData = data.FileData;
                                }
                            }
                        }
                    }
                    else
                    {
                        await LogLogic.EnterState(db, provHeader, "Saving Workbook in MergedData");
                        // MCR stores compiled CSV data instead of XML. Nothing is written if the
                        // MCR record is missing.
                        string csvMcrData = await Mcr.CreateCompiledCsvData(calculationId, wb, calculationId);
                        var mcr = await db.MCRCompiles.GetAsync(calculationId);
                        if (mcr != null)
                            mcr.MergedData = csvMcrData;
                    }
                    // Attachments and the remaining workbook data are written to the context.
                    // Nothing is committed until SaveChangesAsync below.
                    await WorkbookLogic.UpdateDbContextData(db, calculationType, calculationId, attachmentData, wb, isCreateMode: false, am: null, lockInfo: lockInfo);
                }
                else
                {
                    await WorkbookLogic.UpdateDbContextData(db, calculationType, calculationId, attachmentData, wb, isCreateMode: false, am: null, lockInfo: lockInfo);
                }

                // The screen lock taken above is released before the lock state is re-read.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

                // The lock state is read again because the updates above may have changed it. MCR
                // is validated only while it is still unlocked.
                isLocked = DatabaseSelector.IsCalcLocked(db, calculationId);
                if (!isLocked && wb.ModuleDef.ModuleName == GlobalVariables.ModuleMcr)
                {
                    await LogLogic.EnterState(db, provHeader, "Validate MCR");
                    WorkbookLogic.Validate_Mcr(db, calculationId);
                }

                // One SaveChangesAsync commits the integration deletions, the MergedData, the
                // context updates and the validation together.
                await db.SaveChangesAsync();
            }
            // The action is ended for both locked and unlocked calculations. It is not reached
            // when an exception is thrown.
            await LogLogic.EndAction(db, provHeader);
        }
#endif
    }
}
