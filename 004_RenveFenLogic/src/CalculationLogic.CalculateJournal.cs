/*
 * Recalculates the foreign-currency values of a tax period's journal. It loads the period's CTC
 * calculation header, resolves the company's local and foreign currencies and an exchange rate,
 * then runs the current-tax and royalty journal calculations. Next it converts each local-currency
 * journal item's year-to-date debit and credit at the average rate. Finally it saves, checks
 * value-change comments and removes zero items.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task CalculateJournal(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            // Single throws if the period has no CTC header or more than one.
            var calcHeader = db.CalcHeader.Include(x => x.TaxPeriod).Single(x => x.CalculationTypeId == (int)CalculationTypes.CTC && x.TaxPeriodId == taxPeriodId);
            CompanyCurrency lc = FetchHelper.SelectLC(db, calcHeader.CompanyId, calcHeader.TaxPeriod.EndDate);
            CompanyCurrency fc = FetchHelper.SelectFC(db, calcHeader.CompanyId, calcHeader.TaxPeriod.EndDate);
            // The out flag records whether a monthly rate was used and is passed to every
            // conversion below.
            ERItem exchangeRate = FetchHelper.FetchExchangeRate(db, taxPeriodId, lc.CurrencyID, fc.CurrencyID, out bool monthlyExchangeRateUsed);

            // Checked as of the period's start date; the result feeds each average-rate
            // conversion.
            bool isHyperInflationaryAtYearEnd = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, calcHeader.CompanyId, calcHeader.TaxPeriod.StartDate);
            TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
            CalculateCurrentTaxJournal(db, taxPeriodId, lockInfo);

            CalculateRoyaltyTaxJournals(db, taxPeriodId, lockInfo);
            foreach (TaxJournalItem tji in DatabaseSelector.SelectTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID))
            {
                // Only local-currency items are converted; foreign-currency items are left as they
                // are.
                if (!tji.IsForeignCurrency)
                {
                    Decimal drValue = exchangeRate.AtAverageRate(tji.YearToDateDRValue, monthlyExchangeRateUsed, isHyperInflationaryAtYearEnd);
                    Decimal crValue = exchangeRate.AtAverageRate(tji.YearToDateCRValue, monthlyExchangeRateUsed, isHyperInflationaryAtYearEnd);
                    // The item is tracked and updated only when JournalItemChange reports a
                    // difference.
                    if (JournalItemChange(tji, null, null, null, null, drValue, crValue, drValue, crValue))
                    {
                        TaxJournalItem nTji = DatabaseSelector.TrackTaxJournalItem(db, tji.TaxJournalItemID);
                        // Items whose creator ID is 0 are skipped without changes.
                        if (nTji.CreatedByUserID == 0)
                            continue;
                        // Both the year-to-date and the period FC fields take the converted
                        // year-to-date amounts.
                        nTji.FCYearToDateDRValue = drValue;
                        nTji.FCYearToDateCRValue = crValue;
                        nTji.FCDRValue = drValue;
                        nTji.FCCRValue = crValue;
                        nTji.ModifiedByUserID = lockInfo.UserID;
                        nTji.DateModified = DateTime.Now;
                    }
                }
            }
            // Changes are saved before the comment check and the zero-item cleanup run.
            await db.SaveChangesAsync();
            await CommentsLogic.CheckValueChange(db, taxPeriodId, "Journal");
            ModifyHelper.DeleteTaxJournalItemsWhichAreZero(db);
        }
    }
}
