/*
 * Writes pasted numeric values into CTL data under a screen lock, then recalculates the CTL and
 * its journal. For each cell the value is first rounded to the configured number of decimal
 * places. It is then compared with the stored value, and an unchanged value skips the write. In
 * the accepted-opening-balance path, headers, items, groups, tax years and journals are loaded and
 * passed together to UpdateCellValuePassthrough. In the other path the CTL-OB item's value is set
 * directly. Each cell is saved on its own. The recalculation runs once, after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Data;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        // ── CTLLogic.UpdateCellValue ──────────────────────────────────────────────
        //
        // Sets operator-editable CTL values (both CTL-OB and CTL benches).
        // Evaluates lockInfo.OnceOff to release screen locks via try/finally.
        // When the opening balance is accepted the CTL item is updated through
        // UpdateCellValuePassthrough; otherwise the CTL-OB item value is written.
        //
        async public static Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken before the try, so the release in finally runs only after the lock
            // has been obtained.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            // This is declared outside the loop because the recalculation after the loop uses the
            // tax period of the last cell. With an empty list it stays 0, and the recalculation
            // still runs with that value.
            int taxPeriodID = 0;
            try
            {
                foreach (var cell in cellValues)
                {
                    taxPeriodID = cell.TaxPeriodID;

                    var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                    // The path is chosen per cell from the company's opening-balance header, found
                    // through the tax period's calc header.
                    if (DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId).IsAccepted == true)
                    {
                        var dp = await GlobalLogic.GetDecimalPlaces(db);
                        // The value is rounded before the comparison below. For example, with 2
                        // places, 12.3456 becomes 12.35, and if the item already holds 12.35 the
                        // cell is skipped.
                        cell.CellValue = Math.Round(cell.CellValue, dp);
                        var ctlIem = DatabaseSelector.TrackCTLItem(db, cell.CalculationItemID);

                        // An unchanged value skips the loading, the passthrough and the save for
                        // this cell.
                        if (cell.CellValue == ctlIem.Value)
                        {
                            continue;
                        }

                        // The Excel metadata is narrowed to this tax period, to item type "CTL"
                        // with an empty subtype, and to this item's id.
                        var excelMeta = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodID)
                           .FilterByItemTypeSubtypeAndID("CTL", string.Empty, cell.CalculationItemID);

                        var ctlHeader = DatabaseSelector.SelectCTLHeader(db, ctlIem.CTLHeaderID);
                        var ctlObHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);

                        // prefetch selectors
                        var ctlItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);
                        // The groups and items for the whole CTL header are loaded once here. The
                        // single group and item for this cell are then picked from them in memory.
                        var calGroups = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID);
                        var calItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID);

                        var calcGroup = calGroups.FilterItem(ctlIem.CalculationGroupID);
                        var calcItem = calItems.FilterItem(ctlIem.CalculationItemID);

                        var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                        var taxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);
                        var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, ctlHeader.CompanyID);

                        var taxYearsCTLHistory = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, ctlHeader.CTLHeaderID);
                        // The history is taken in the order returned. The last entry drives the
                        // CTL_A lookup, and the first entry, taken below, is passed as taxYear.
                        var lastTaxYear = taxYearsCTLHistory.LastOrDefault();

                        var calcGroupCTLA = calGroups.FilterByCode("CTL_A");
                        // This is the item in the group coded "CTL_A" for the last tax year in the
                        // history. The passthrough receives it next to the edited item.
                        var ctlAItem = ctlItems.FilterByGroupAndTaxYear(calcGroupCTLA.CalculationGroupID, lastTaxYear.TaxYearID);

                        var taxYearLocked = DatabaseSelector.SelectTaxYear(db, ctlIem.TaxYearID);
                        // The value stays an empty TaxYear unless the re-read header is accepted.
                        // In that case it is loaded from LastAcceptedTaxYearID.
                        var taxYearLastLocked = new TaxYear();

                        if (ctlObHeader.IsAccepted)
                        {
                            taxYearLastLocked = DatabaseSelector.SelectTaxYear(db, ctlObHeader.LastAcceptedTaxYearID.Value);
                        }

                        var taxYear = taxYearsCTLHistory.FirstOrDefault();
                        UpdateCellValuePassthrough(db, ctlIem, excelMeta, taxPeriodID, cell.CellValue, cell.JournalName, cell.DRJournal, cell.CRJournal, ctlObHeader, ctlAItem, calcGroup, calcItem, taxYear, taxYearLocked, taxYearLastLocked, taxJournalHeader, taxJournalItems, companyJournals, dp, lockInfo);
                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        // The CTL-OB path uses the same rounding. A value that changes nothing
                        // after rounding is neither logged nor saved.
                        var dp = await GlobalLogic.GetDecimalPlaces(db);
                        cell.CellValue = Math.Round(cell.CellValue, dp);
                        var ctlobItem = DatabaseSelector.TrackCTLOBItem(db, cell.CalculationItemID);

                        if (cell.CellValue != ctlobItem.Value)
                        {
                            LogLogic.LogChange(db.TransactionID, ctlobItem.CTLOBItemID, lockInfo.UserID, ctlobItem,
                            i =>
                            {
                                i.Value = cell.CellValue;
                            });
                            await db.SaveChangesAsync();
                        }
                    }
                }

                // Once all cells are written, recalculate the CTL from the CTL-OB values
                // and derive the journal for the last tax period edited.
                await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                // A once-off lock is released whether the recalculation finishes or throws.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
