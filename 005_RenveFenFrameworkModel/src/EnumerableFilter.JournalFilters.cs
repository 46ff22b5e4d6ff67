/*
 * Extension methods that look up and narrow in-memory collections of company journals, TR journal
 * items and tax journal items by ID, code, year or header, and test whether an item carries no
 * amounts. The single-item lookups return a new empty entity instead of null when nothing matches,
 * so callers always get an object back. The list filters apply Distinct and build a new list with
 * ToList.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static CompanyJournal FilterItem(this IEnumerable<CompanyJournal> items, long companyJournalID)
        {
            CompanyJournal companyJournal = null;

            // SingleOrDefault throws InvalidOperationException if two journals share this ID,
            // whereas the code lookup below quietly takes the first match.
            companyJournal = items.Where(e => e.CompanyJournalID == companyJournalID).SingleOrDefault();

            return companyJournal ?? new CompanyJournal();
        }

        public static CompanyJournal FilterItem(this IEnumerable<CompanyJournal> items, string journalCode)
        {
            CompanyJournal companyJournal = null;

            // When several journals share a code, the first in enumeration order wins.
            companyJournal = items.Where(e => e.Code == journalCode).FirstOrDefault();

            return companyJournal ?? new CompanyJournal();
        }

        public static List<CompanyJournal> FilterByType(this IEnumerable<CompanyJournal> items, string journalType)
        {
            List<CompanyJournal> companyItems = null;

            // Matches journalType against each journal's Code; Distinct relies on the entity's
            // Equals and GetHashCode.
            companyItems = items.Where(e => e.Code == journalType).Distinct().ToList();

            return companyItems;
        }
        /// <summary>
        /// TR Extensions
        /// </summary>
        public static bool IsZero(this TRJournalItem journalItem)
        {
            // True only when all eight amounts are zero: period and year-to-date, debit and
            // credit, in local and foreign currency. A single nonzero value, such as FCCRValue of
            // 0.01, makes it false. The comparison is by decimal value, so 0m also counts as zero.
            if (journalItem.DRValue == 0.00m && journalItem.CRValue == 0.00m &&
                journalItem.YearToDateDRValue == 0.00m && journalItem.YearToDateCRValue == 0.00m &&
                journalItem.FCDRValue == 0.00m && journalItem.FCCRValue == 0.00m &&
                journalItem.FCYearToDateDRValue == 0.00m && journalItem.FCYearToDateCRValue == 0.00m)
            {
                return true;
            }

            return false;
        }

        public static TRJournalItem FilterByYearAndCompanyJournal(this IEnumerable<TRJournalItem> items,
            int trYearID, long companyJournalID)
        {
            // If several items match the year and journal pair, the first is taken.
            TRJournalItem item = items.Where(c => c.TRYearID == trYearID && c.CompanyJournalID == companyJournalID)
                .FirstOrDefault();

            return item ?? new TRJournalItem();
        }

        public static List<TRJournalItem> FilterByCompanyJournal(this IEnumerable<TRJournalItem> items, long companyJournalID)
        {
            return items.Where(c => c.CompanyJournalID == companyJournalID).Distinct().ToList();
        }

        public static List<TRJournalItem> FilterByCompanyJournals(this IEnumerable<TRJournalItem> items,
            IEnumerable<CompanyJournal> companyJournals)
        {
            // Inner join: items without a matching journal are dropped, and an item is yielded
            // once per matching journal, so duplicates in companyJournals repeat items until
            // Distinct collapses equal ones.
            return items.Join(companyJournals,
                c => c.CompanyJournalID,
                cj => cj.CompanyJournalID,
                (c, cj) => c
                ).Distinct().ToList();
        }

        public static List<TRJournalItem> FilterByCalculationItem(this IEnumerable<TRJournalItem> items,
            long? calculationItemID)
        {
            // Lifted nullable comparison: a null argument selects items whose CalculationItemID is
            // null, and a value matches only items with an equal non-null ID.
            return items.Where(c => c.CalculationItemID == calculationItemID).Distinct().ToList();
        }

        /// <summary>
        /// Tax Journal extensions
        /// </summary>
        public static bool IsZero(this TaxJournalItem journalItem)
        {
            if (journalItem.DRValue == 0.00m && journalItem.CRValue == 0.00m &&
                journalItem.YearToDateDRValue == 0.00m && journalItem.YearToDateCRValue == 0.00m &&
                journalItem.FCDRValue == 0.00m && journalItem.FCCRValue == 0.00m &&
                journalItem.FCYearToDateDRValue == 0.00m && journalItem.FCYearToDateCRValue == 0.00m)
            {
                return true;
            }

            return false;
        }

        public static TaxJournalItem FilterByHeaderAndCompanyJournal(this IEnumerable<TaxJournalItem> items,
            int taxJournalHeaderID, long companyJournalID)
        {
            // A missing match yields an empty TaxJournalItem rather than null.
            TaxJournalItem item = items.Where(c => c.TaxJournalHeaderID == taxJournalHeaderID && c.CompanyJournalID == companyJournalID)
                .FirstOrDefault();

            return item ?? new TaxJournalItem();
        }

        public static List<TaxJournalItem> FilterByCompanyJournal(this IEnumerable<TaxJournalItem> items, long companyJournalID)
        {
            return items.Where(c => c.CompanyJournalID == companyJournalID).Distinct().ToList();
        }
    }
}
