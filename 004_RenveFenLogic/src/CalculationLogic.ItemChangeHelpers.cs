using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static bool cbcItemChange(CBC cbcItem, decimal newProfitBeforeTax, decimal newIncomeTaxPaid, decimal newIncomeTaxAccrued)
        {
            return cbcItem.ProfitBeforeTax != newProfitBeforeTax ||
                   cbcItem.IncomeTaxPaid != newIncomeTaxPaid ||
                   cbcItem.IncomeTaxAccrued != newIncomeTaxAccrued;
        }

        private static bool glrItemChange(GLRItem glrItem, decimal newValue, decimal fcNewValue)
        {
            bool result = false;

            // Either the local or the foreign-currency amount differing counts as a change.
            if (glrItem.CurrentAmount != newValue) result = true;
            if (glrItem.FCCurrentAmount != fcNewValue) result = true;

            return result;
        }

#if NOT_YET_COMPILING // CompanyJournal has no IsPosted/PeriodNumber in the 005 model
        private static List<long> GetPreviousCalculationItemIDs(long currentCalculationItemId, IEnumerable<CompanyJournal> companyJournals, IEnumerable<TaxJournalItem> currentJournalItems)
        {
            // This is deferred, so it is re-evaluated for every candidate id in the All check
            // below.
            var currentCompanyJournalIds = currentJournalItems.Where(j => j.CalculationItemID == currentCalculationItemId).Select(j => j.CompanyJournalID);

            // Only posted journals for period 12 count as earlier year-end results.
            var postedPreviousCodes = companyJournals.Where(cj => cj.IsPosted && cj.PeriodNumber == 12).Select(cj => cj.Code);

            var posedPreviousIds = new List<long>();
            foreach (var code in postedPreviousCodes) {
                // Takes the digits between the first '(' and the next ')' in the journal code,
                // e.g. "X(1234)" gives 1234. A code with no '(' throws IndexOutOfRangeException,
                // and non-numeric text throws FormatException.
                var id = long.Parse(code.Split('(')[1].Split(')')[0]);
                posedPreviousIds.Add(id);
            }

            // Removes duplicates, drops ids that already have journal lines in the current
            // calculation item, and orders newest-first by id. The result may be empty.
            posedPreviousIds = posedPreviousIds.Distinct().Where(id => currentCompanyJournalIds.All(ccjid => ccjid != id)).OrderByDescending(id => id).ToList();

            return posedPreviousIds;
        }
#endif

        public static bool JournalItemChange(TaxJournalItem journalItem, decimal? debitValue = null, decimal? creditValue = null, decimal? yearToDateDebitValue = null, decimal? yearToDateCreditValue = null,
                                            decimal? foreignCurrencyDebitValue = null, decimal? foreignCurrencyCreditValue = null, decimal? foreignCurrencyYearToDateDebitValue = null, decimal? foreignCurrencyYearToDateCreditValue = null)
        {
            // A null argument means that field is not compared. Calling with no values returns
            // false.
            return
                (debitValue != null && journalItem.DRValue != debitValue) ||
                (creditValue != null && journalItem.CRValue != creditValue) ||
                (yearToDateDebitValue != null && journalItem.YearToDateDRValue != yearToDateDebitValue) ||
                (yearToDateCreditValue != null && journalItem.YearToDateCRValue != yearToDateCreditValue) ||
                (foreignCurrencyDebitValue != null && journalItem.FCDRValue != foreignCurrencyDebitValue) ||
                (foreignCurrencyCreditValue != null && journalItem.FCCRValue != foreignCurrencyCreditValue) ||
                (foreignCurrencyYearToDateDebitValue != null && journalItem.FCYearToDateDRValue != foreignCurrencyYearToDateDebitValue) ||
                (foreignCurrencyYearToDateCreditValue != null && journalItem.FCYearToDateCRValue != foreignCurrencyYearToDateCreditValue);
        }

        private static List<TaxJournalItem> GetJournalsForBothGroups(string journalType, string calculationGroup, long calculationItemId, List<CompanyJournal> companyJournals, List<TaxJournalItem> prevJournalItems)
        {
            var journalCode = CreateDTCJournalCode(journalType, calculationGroup, calculationItemId);

            var companyJournalIDs = companyJournals.FilterByType(journalCode);
            // This list is extended in place below, so it must be a list that is safe to modify.
            var matchingJournalItems = prevJournalItems.FilterByCompanyJournals(companyJournalIDs);

            // The same lookup is repeated for the counterpart group, so lines from both groups
            // come back in one list, with the first group's lines first.
            journalCode = CreateDTCJournalCode(journalType, GetSwapGroup(calculationGroup), calculationItemId);

            companyJournalIDs = companyJournals.FilterByType(journalCode);
            matchingJournalItems.AddRange(prevJournalItems.FilterByCompanyJournals(companyJournalIDs));

            return matchingJournalItems;
        }
    }
}
