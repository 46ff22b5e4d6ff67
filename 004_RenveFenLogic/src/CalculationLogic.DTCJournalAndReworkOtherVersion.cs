/*
 * Builds deferred-tax journal lines for one DTC item and prepares the inputs for a DTC rework of a
 * calc header. CalculateDTCJournal loads the current and previous period's tax journal items and
 * writes journal lines through CalculateJournal02. It then passes each history record of the item
 * to ProcessHistoryEvent, using one shared checker dictionary, and saves once at the end.
 * CalculateDTC_Rework replaces any missing rows with empty entities and hands everything to an
 * overload.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Data;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region CalculateDTCJournal

        public static async Task CalculateDTCJournal(IRenveFenDbContext db, long dtCalculationItemId, LockInfo lockInfo)
        {
            var dtcItem = db.SelectDTCItem(dtCalculationItemId);
            // Items with no linked calculation item are skipped, and nothing is saved for them.
            if (dtcItem.CalculationItemID.HasValue)
            {
                var calcHeader = await db.SelectCalcHeader(dtcItem.CalcHeaderID);
                // The journal is built only when ManagerLogic accepts the header's creation date
                // for the new journal method.
                if (await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated))
                {
                    int decimalPlaces = (await GlobalLogic.GetDecimalPlaces(db));

                    var calculationGroup = db.SelectCalculationGroup(dtcItem.CalculationGroupID);
                    var calculationItem = db.SelectCalculationItem(dtcItem.CalculationItemID);
                    var taxJournalHeader = db.SelectTaxJournalHeaderByCalculation(calcHeader.Id);
                    var tjItems = db.SelectTaxJournalItems(taxJournalHeader.TaxJournalHeaderID);
                    var existingJournal = db.SelectCompanyJournalsByCompany(calcHeader.CompanyId);
                    var taxPeriodCurrent = await db.SelectTaxPeriod(calcHeader.TaxPeriodId);
                    var taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriodCurrent);
                    var calcHeaderPrevious = await db.SelectCalcHeaderByTaxPeriod(taxPeriodPrevious.TaxPeriodID);
                    var taxJournalHeaderPrevious = db.SelectTaxJournalHeaderByCalculation(calcHeaderPrevious.Id);
                    var tjItemsPrevious = db.SelectTaxJournalItems(taxJournalHeaderPrevious.TaxJournalHeaderID);
                    // If the previous period is in another tax year, its journal items are
                    // dropped, so history events get an empty previous list.
                    if (taxPeriodCurrent.TaxYearID != taxPeriodPrevious.TaxYearID)
                        tjItemsPrevious = new List<TaxJournalItem>();
                    var dtcCalculationItemIds = GetPreviousCalculationItemIDs(dtcItem.CalculationItemID.Value, existingJournal, tjItems);
                    CalculateJournal02(db, calcHeader.CompanyId, calcHeader.TaxPeriodId, taxJournalHeader.TaxJournalHeaderID, dtcItem, calculationGroup.GroupCode, calculationItem.CalculationItemID, tjItems, existingJournal, dtcCalculationItemIds, lockInfo);
                    // All seven codes start as true, and this one instance is passed to every
                    // history event in the loop below.
                    Dictionary<string, bool> dtcItemChecker = new Dictionary<string, bool>
                    {
                        {"PYA", true},
                        {"REV", true},
                        {"ICO", true},
                        {"FPYA", true},
                        {"CTD", true},
                        {"CTA", true},
                        {"CTS", true},
                    };
                    foreach (var history in db.SelectDTCHistoryByDTCItem(dtcItem.DTCItemID))
                    {
                        ProcessHistoryEvent(db, calcHeader.CompanyId, calcHeader.TaxPeriodId, taxJournalHeader.TaxJournalHeaderID, dtcItem, history, calculationGroup.GroupCode, calculationItem.CalculationItemID, tjItemsPrevious, dtcCalculationItemIds, dtcItemChecker, lockInfo);
                    }

                    // One save runs after the journal and all history events, so their changes are
                    // written together.
                    await db.SaveChangesAsync();
                }
            }
        }

        #endregion

        #region CalculateDTC_Rework
        public static async Task CalculateDTC_Rework(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            // A missing header becomes a new CalcHeader, so the lookups below use its default ids
            // instead of hitting a null.
            var calcHeader = db.CalcHeader.SingleOrDefault(x => x.Id == calcHeaderId) ?? new CalcHeader();
            var taxPeriod = db.TaxPeriod.Include(x => x.TaxYear).SingleOrDefault(x => x.TaxPeriodID == calcHeader.TaxPeriodId) ?? new TaxPeriod();
            // End dates earlier than _minDate are raised to _minDate before the currency filters
            // compare start dates against them.
            DateTime taxPeriodDate = taxPeriod.EndDate < _minDate ? _minDate : taxPeriod.EndDate;

            // SingleOrDefault throws if more than one row has ChangeLC set and a start date that
            // is null or on or before the period date.
            var lcc = db.CompanyCurrency.SingleOrDefault(x => x.CompanyID == calcHeader.CompanyId && x.ChangeLC && (x.StartDate == null || x.StartDate <= taxPeriodDate)) ?? new CompanyCurrency();
            // The same rule applies to ChangeFC rows; if none match, an empty CompanyCurrency is
            // used.
            var fcc = db.CompanyCurrency.SingleOrDefault(x => x.CompanyID == calcHeader.CompanyId && x.ChangeFC && (x.StartDate == null || x.StartDate <= taxPeriodDate)) ?? new CompanyCurrency();
            var ctcCalculationItems = db.SelectCTCItems(calcHeaderId);

            await CalculateDTC_Rework(db, calcHeaderId, lockInfo, calcHeader, taxPeriod, lcc, fcc, ctcCalculationItems);
        }
        #endregion

    }

}
