using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static List<TaxJournalItem> TrackTaxJournalItems(this IRenveFenDbContext db, int taxJournalHeaderID)
        {
            // Rows come back through the entity set, so the context tracks them and SaveChanges
            // writes any edits back; the header id fills the query's only parameter.
            return db.TaxJournalItem.SqlQuery(TAXJOURNALITEMS_SELECT_BY_JOURNALHEADER, taxJournalHeaderID).ToList();
        }

        /// <summary>
        /// Declared async but awaits nothing, so it runs synchronously and returns an already
        /// completed task.
        /// </summary>
        public static async Task<List<Currency>> SelectAllCurrencies(this IRenveFenDbContext db)
        {
            return db.Currency.ToList();
        }

        public static List<Currency> SelectAllReportingCurrencies(this IRenveFenDbContext db)
        {
            return db.Database.SqlQuery<Currency>(CURRENCIES_SELECT_ALL_REPORTING).ToList();
        }

        public static Currency SelectCurrency(this IRenveFenDbContext db, int currencyID)
        {
            // Not tracked by the context, so edits are never saved. SingleOrDefault throws if more
            // than one row matches; no row yields an empty Currency, never null.
            return db.Database.SqlQuery<Currency>(CURRENCY_SELECT, currencyID).SingleOrDefault() ?? new Currency();
        }

        public static Currency SelectCurrencyByCurrencyCode(this IRenveFenDbContext db, string currencyCode)
        {
            return db.Database.SqlQuery<Currency>(CURRENCY_SELECT_BY_CURRENCYCODE, currencyCode).SingleOrDefault() ?? new Currency();
        }

        public static Currency TrackCurrency(this IRenveFenDbContext db, int currencyID)
        {
            // Same query as SelectCurrency, but through the entity set, so the result is tracked;
            // a missing row gives a new, unattached Currency.
            return db.Currency.SqlQuery(CURRENCY_SELECT, currencyID).SingleOrDefault() ?? new Currency();
        }

#if OTHER_VERSION // other version of SelectAllERHeaders (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncSelectAllLookups.cs
        public static async Task<List<ERHeader>> SelectAllERHeaders(this IRenveFenDbContext db)
        {
            return db.ERHeader.Include(x => x.Currency1).Include(x => x.Currency).ToList();
        }
#endif

#if OTHER_VERSION // other version of SelectERHeader (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncERHeaderAndLockSelects.cs
        public static async Task<ERHeader> SelectERHeader(this IRenveFenDbContext db, int erHeaderID)
        {
            return db.ERHeader.WhereKeyIs(erHeaderID).Include(x => x.Currency1).Include(x => x.Currency).SingleOrDefault().OrNew(null);
        }
#endif

#if OTHER_VERSION // other version of SelectERHeadersByCurrency (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncERHeaderAndLockSelects.cs
        public static async Task<List<ERHeader>> SelectERHeadersByCurrency(this IRenveFenDbContext db, int currencyID)
        {
            // Matches headers where the currency is either side of the pair, so a currency used as
            // both origin and destination still appears once per header.
            return db.ERHeader.Where(x => x.CurrencyID == currencyID || x.ConvertToCurrencyID == currencyID).Include(x => x.Currency1).Include(x => x.Currency).ToList();
        }
#endif

#if OTHER_VERSION // other version of SelectERHeaderByCurrencies (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncERHeaderAndLockSelects.cs
        public static async Task<ERHeader> SelectERHeaderByCurrencies(this IRenveFenDbContext db, int originCurrencyID, int destinationCurrencyID)
        {
            // Pair order matters: a header stored as B to A is not found when asking for A to B.
            // More than one header for the same pair makes SingleOrDefault throw.
            return db.ERHeader.Where(x => x.CurrencyID == originCurrencyID && x.ConvertToCurrencyID == destinationCurrencyID).Include(x => x.Currency1).Include(x => x.Currency).SingleOrDefault().OrNew(null);
        }
#endif

        // ER Header

#if OTHER_VERSION // other version of TrackERHeader (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncERHeaderTracking.cs
        public static async Task<ERHeader> TrackERHeader(this IRenveFenDbContext db, int erHeaderID)
        {
            return db.ERHeader.WhereKeyIs(erHeaderID).SingleOrDefault().OrNew(null);
        }
#endif

#if OTHER_VERSION // other version of TrackERHeadersByCurrency (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncERHeaderTracking.cs
        public static async Task<List<ERHeader>> TrackERHeadersByCurrency(this IRenveFenDbContext db, int currencyID)
        {
            return db.ERHeader.Where(x => x.CurrencyID == currencyID || x.ConvertToCurrencyID == currencyID).ToList();
        }
#endif

        // ER Item

        public static ERItem SelectERItemByHeaderStartDateEndDate(this IRenveFenDbContext db, int erHeaderID, DateTime startDate, DateTime endDate)
        {
            // An id of -1 short-circuits to ERItem.Blank() with no database round trip; any other
            // id with no match for the exact start and end dates gives an empty ERItem.
            return erHeaderID == -1
                        ? ERItem.Blank()
                        : db.ERItem.Where(e => e.ERHeaderID == erHeaderID && e.StartDate == startDate && e.EndDate == endDate).SingleOrDefault() ?? new ERItem();
        }

        public static List<ERItem> SelectERItems(this IRenveFenDbContext db, int erHeaderID)
        {
            return db.ERItem.Where(e => e.ERHeaderID == erHeaderID).ToList();
        }

        public static ERItem TrackERItem(this IRenveFenDbContext db, long erItemID)
        {
            return db.ERItem.SingleOrDefault(e => e.ERItemID == erItemID) ?? new ERItem();
        }

        public static List<ERItem> TrackERItems(this IRenveFenDbContext db, int erHeaderID)
        {
            return db.ERItem.Where(e => e.ERHeaderID == erHeaderID).ToList();
        }

        public static async Task<List<ReferenceCode>> SelectAllReferenceCodes(this IRenveFenDbContext db)
        {
            return db.ReferenceCode.ToList();
        }
    }
}
