/*
 * Provides tax-return operations: choosing a current-tax XML builder, deleting a fixed rebate,
 * working out the flags that block or qualify approval, and changing the tax rate. The two methods
 * that change data call AccessLogic.GetLockOrFail first. When the lock is once-off, they release
 * it in a finally block, so it is freed even if the work throws. CanApprove combines the year's
 * calculation state, the mismatch checks and the rendered workbook's hidden mapping sheet into one
 * CalculationApproval value. ChangeTaxRate saves the new rate and then reruns the CTC and journal
 * calculations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Framework.Cache;
using Company = RenveFen.Framework.Model.Entities.Company;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        public static async Task<GridResult> CreateCTXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            // A tax return with one or more income categories takes the special builder; a count
            // of zero takes the normal one.
            if (FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID).Count > 0)
            {
                return await CreateSpecialCTTRXML(db, trYearID, showFC, lockInfo, roles);
            }
            else
            {
                return await CreateNormalCTTRXML(db, trYearID, showFC, lockInfo, roles);
            }
        }

        public static async Task ClearFixedRebate(IRenveFenDbContext db, int trFixedRebateID, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so if GetLockOrFail throws, the finally is never
            // entered and RemoveScreenLock is not called.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                TRFixedRebate trFixedRebate = DatabaseSelector.TrackTRFixedRebate(db, trFixedRebateID);
                db.TRFixedRebate.Remove(trFixedRebate);
                // The deleted entity is logged under the context's transaction ID and the lock
                // holder's user ID before the save.
                LogLogic.LogDelete(db.TransactionID, trFixedRebate, lockInfo.UserID);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task<CalculationApproval> CanApprove(IRenveFenDbContext db, int trYearID, string TargetCalculationStateName, LockInfo lockInfo)
        {
            // Starts with no flags set; it stays zero when the state check below does not pass.
            CalculationApproval result = 0;

            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            var databaseStates = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState actualCalculationState = databaseStates.FirstOrDefault(cs => trYear.CalculationStateID == cs.CalculationStateID);

            // The checks run only when CheckState returns a positive value for the target state
            // against the year's current state.
            if (LogLogic.CheckState(TargetCalculationStateName, actualCalculationState.StateName, true) > 0)
            {
                Company company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);

                RenderedWorkbookContainer renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);
                Worksheet hiddenMappingsWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbook.RenderedWorkbook);
                List<CellRange> allRows = WorkbookUtils.GetUsedRows(hiddenMappingsWorksheet);
                List<WorksheetMapping> allWorksheetmappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID);

                // Consolidation companies and company divisions pass true to AllDTMapped; other
                // companies pass false.
                if (!TRDTCLogic.AllDTMapped(db, trYearID, company.IsForConsolidation || company.IsCompanyDivision(trYear)))
                {
                    result = (result | CalculationApproval.CannotApproveMissingMappings);
                }
                {
                    if (await TRDTCLogic.DTIsMismatch(db, trYearID))
                    {
                        result = (result | CalculationApproval.CannotApproveMismatch);
                    }
                }
                {
                    if (await TRCTCLogic.HasMismatch(db, trYearID))
                    {
                        result = (result | CalculationApproval.CannotApproveCTMismatch);
                    }
                }
                {
                    if (await TRRTCLogic.HasMismatch(db, trYearID))
                    {
                        result = (result | CalculationApproval.CannotApproveRTMismatch);
                    }
                }

                foreach (WorksheetMapping wsm in allWorksheetmappings)
                {
                    // Each mapping is looked up by its worksheet row among the used rows of the
                    // hidden sheet. Only mappings whose Item2 is true add a flag.
                    var rowInfo = WorkbookUtils.GetMappingInfo(allRows, wsm.WorksheetRow);

                    if (rowInfo.Item2)
                    {
                        // Uses the item type's text before the first colon. For example,
                        // "TRRTCH:5" gives "TRRTCH" and so AlreadyMappedRT. A type with no colon
                        // is used whole, and any unknown prefix adds nothing.
                        switch ((wsm.ItemType.Split(':'))[0])
                        {
                            case "TRCTC":
                                result = (result | CalculationApproval.AlreadyMappedCT);
                                break;
                            case "TRRTC":
                            case "TRRTCH":
                                result = (result | CalculationApproval.AlreadyMappedRT);
                                break;
                            case "TRDTC":
                                result = (result | CalculationApproval.AlreadyMappedDT);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return result;
        }

        public static async Task ChangeTaxRate(IRenveFenDbContext db, int trYearID, decimal rate, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                TRYear trYear = DatabaseSelector.TrackTRYear(db, trYearID);
                // LogChange sets TaxRate through the lambda on the tracked year and logs the
                // change under the transaction ID.
                LogLogic.LogChange(db.TransactionID, trYear.TRYearID, lockInfo.UserID, trYear, tRYear => tRYear.TaxRate = rate);
                // The new rate is saved before CalculateTRCTC runs, and the journal calculation
                // runs after the CTC calculation.
                await db.SaveChangesAsync();
                await TRCalculationLogic.CalculateTRCTC(db, trYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
            }
            finally
            {
                // Only a once-off lock is removed here; any other lock stays with its holder.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
