/*
 * Maps a row of a rendered tax-period workbook onto a CTL item, then recalculates. AddMapping
 * takes a lock and loads the calculation header, tax journal, CTL header, items and tax years, and
 * the company's opening-balance header. It reads the row's value from the workbook's hidden
 * mapping sheet and passes all of this to the workbook mapping and mapped-value update
 * passthroughs. Changes are saved before the CTL and journal calculations run. A once-off lock is
 * released in the finally block whether or not these steps succeed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so if acquiring it fails the finally block does
            // not run and no lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                var header = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);

                TaxJournalHeader taxJournalHEader = db.SelectTaxJournalHeaderByCalculation(header.Id);
                var taxJournalItems = db.TrackTaxJournalItems(taxJournalHEader.TaxJournalHeaderID);
                var companyJournals = db.SelectCompanyJournalsByCompany(header.CompanyId);

                var ctlItem = db.TrackCTLItem(itemID);
                var excelMeta = db.TrackExcelMetasByCalculationTypeAndID("TP", taxPeriodID).FilterByItemTypeSubtypeAndID("CTL", string.Empty, itemID);

                var ctlHeader = db.SelectCTLHeader(ctlItem.CTLHeaderID);
                var ctlOBHeader = db.SelectCTLOBHeaderByCompany(header.CompanyId);

                var calcGroups = db.SelectCalculationGroupsCTLByHeader(ctlHeader.CTLHeaderID);
                var calcGroup = calcGroups.FilterItem(ctlItem.CalculationGroupID);
                var calcItem = db.SelectCalculationItem(ctlItem.CalculationItemID);

                var ctlItems = db.SelectCTLItems(ctlHeader.CTLHeaderID);
                var taxYears = db.SelectTaxYearsForCTLHistoryByCTLHeader(ctlHeader.CTLHeaderID);
                // The last entry of the history list selects the CTL_A items, while the first
                // entry is passed on as the current tax year.
                TaxYear latestTaxYear = taxYears.LastOrDefault();

                CalculationGroup groupCodeA = calcGroups.FilterByCode("CTL_A");
                var ctlItemsCodeA = ctlItems.FilterByGroupAndTaxYear(groupCodeA.CalculationGroupID, latestTaxYear.TaxYearID);

                TaxYear calcTaxYear = db.SelectTaxYear(ctlItem.TaxYearID);
                // When the opening-balance header is not accepted, an empty TaxYear is passed on
                // instead of null.
                TaxYear lastAcceptedTaxYear = new TaxYear();
                if (ctlOBHeader.IsAccepted)
                    lastAcceptedTaxYear = db.SelectTaxYear(ctlOBHeader.LastAcceptedTaxYearID.Value);

                TaxYear currentTaxYear = taxYears.FirstOrDefault();

                var container = await db.GetRenderedWorkbookByCalculationTypeAndIdAsync("TP", taxPeriodID, lockInfo.UserID);

                // Item3 of the row's mapping info is converted and rounded with Math.Round's
                // default midpoint-to-even rule, so 12.345 with two decimal places becomes 12.34.
                decimal value = Convert.ToDecimal(container.RenderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows().GetMappingInfo(row).Item3);
                value = Math.Round(value, decimalPlaces);

                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodID, itemType, itemID, row, lockInfo);
                UpdateMappedItemValuePassthrough(db, taxPeriodID, ctlOBHeader, ctlItem, excelMeta, ctlItemsCodeA, calcGroup, calcItem, 
                    currentTaxYear, calcTaxYear, lastAcceptedTaxYear, taxJournalHEader, taxJournalItems, companyJournals, decimalPlaces, value, lockInfo);

                // Saving first lets the CTL and journal calculations see the new mapping and
                // value.
                await db.SaveChangesAsync();

                await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                // Only once-off locks are removed here, and other locks stay held after the call.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
