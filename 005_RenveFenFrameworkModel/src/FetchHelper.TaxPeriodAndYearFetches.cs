using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        #region Methods... Selects

        #region Methods: Select-JournalLanguages
        #endregion
        #region Methods: Select-ERHeader
#if NOT_YET_COMPILING // FetchERHeaderByCurrencies: 'CacheHelper' is declared nowhere
        /// <summary>
        /// The cache key joins both IDs with a colon, so origin 12 and destination 34 give "12:34".
        /// The direction matters: 34 to 12 is a separate entry.
        /// </summary>
        public static async Task<ERHeader> FetchERHeaderByCurrencies(IRenveFenDbContext db, int originCurrencyID, int destinationCurrencyID)
        {
            var erheader = await CacheHelper.RetrieveOrLoadAsync(
                _handles[typeof(ERHeader)],
                $"{originCurrencyID}:{destinationCurrencyID}",
                async () => await DatabaseSelector.SelectERHeaderByCurrencies(db, originCurrencyID, destinationCurrencyID));

            return erheader;
        }
#endif

        /// <summary>
        /// The exchange rate item of the tax period (from the start of its tax year to the end of the period) for the
        /// currency pair, stored in either direction; reversed is true when the stored header runs from the destination
        /// to the origin currency (ERItem.AtAverageRate then swaps the rate). Equal currencies give ERItem.Blank(); an
        /// unknown period or currency pair gives an empty ERItem.
        /// </summary>
        public static ERItem FetchExchangeRate(this IRenveFenDbContext db, int taxPeriodId, int originCurrencyId, int destinationCurrencyId, out bool reversed)
        {
            reversed = false;
            if (originCurrencyId == destinationCurrencyId)
                return ERItem.Blank();

            var taxPeriod = db.TaxPeriod.SingleOrDefault(x => x.TaxPeriodID == taxPeriodId);
            var taxYear = taxPeriod == null ? null : db.TaxYear.SingleOrDefault(x => x.TaxYearID == taxPeriod.TaxYearID);
            var erHeader = db.ERHeader.SingleOrDefault(x => x.OriginCurrencyID == originCurrencyId && x.DestinationCurrencyID == destinationCurrencyId ||
                                                            x.OriginCurrencyID == destinationCurrencyId && x.DestinationCurrencyID == originCurrencyId);
            if (taxYear == null || erHeader == null)
                return new ERItem();

            reversed = erHeader.OriginCurrencyID == destinationCurrencyId;
            return db.SelectERItemByHeaderStartDateEndDate(erHeader.ERHeaderID, taxYear.StartDate.Date, taxPeriod.EndDate.Date);
        }
        #endregion
        #region Methods: Select-Groups

        /// <summary>
        /// A group is kept only if it is a tax payer and every one of its companies satisfies the
        /// predicate. All() is true on an empty list, so a tax-paying group with no companies is
        /// always kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static async Task<List<Group>> GertOrderedDivisionGroups(IRenveFenDbContext db, int companyID, Func<Company, bool> predicate)
        {
            // Migration: async.
            List<Company> companies;

            var groups = (await FetchHelper.SelectGroupsByCompany(db, companyID)).ToList();
            var resultGroups = new List<Group>();

            foreach (var group in groups)
            {
                // Companies are looked up once per group, so the number of lookups grows with the
                // number of groups.
                companies = FetchHelper.SelectCompaniesByGroup(db, group.GroupID);

                if (companies.All(predicate) && group.IsTaxPayer)
                    resultGroups.Add(group);
            }

            // Groups come back sorted by name, whatever order the database returned them in.
            return resultGroups.OrderBy(g => g.GroupName).ToList();
        }
        #endregion

        #region Methods: Select-CalcHeader
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<bool> IsFirstCalculation(this IRenveFenDbContext db, CalcHeader calculation)
        {
            // This returns false, not true, when the company has no calculation at all. Only a
            // calculation whose Id matches the company's first one counts as first.
            var selectedCalc = await DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calculation.CompanyId);

            if (selectedCalc == null)
                return false;

            return selectedCalc.Id == calculation.Id;
        }

#if NOT_YET_COMPILING // GetCalculationCurrencies: 'GetLastChangeLCDivisionCurrencyBeforeDate' is declared nowhere
        /// <summary>
        /// The tuple holds whether the local currency changed, the current company currency, and
        /// the currency before the change. The third item stays null when no change is found.
        /// startDate must have a value, because its Value is read for every candidate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<Tuple<bool, CompanyCurrency, CompanyCurrency>> GetCalculationCurrencies(IRenveFenDbContext db, int taxPeriodID, int companyID, DateTime? startDate)
        {
            bool changeLC = false;

            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriodByID(db, taxPeriodID); //taxPeriod currencies have changed value must be selected from Database.

            var companyCurrencies = await DatabaseSelector.SelectCompanyCurrencies(db, taxPeriod);

            CompanyCurrency companyCurrency, prevCompanyCurrency = null;

            var cc = companyCurrencies.Where(x => x.Company.CompanyID == companyID).ToList();
            // A change only counts if it is flagged ChangeLC, is implemented, has a start date,
            // and starts between startDate and the end of the tax period, both dates included.
            var cc2 = cc.Where(x => (x.ChangeLC == true && x.Implemented == true && x.StartDate != null && x.StartDate.Value.Date >= startDate.Value.Date && x.StartDate.Value.Date <= taxPeriod.EndDate.Date)).ToList();

            // New orderby(descending) StartDate
            cc2 = cc2.OrderByDescending(x => x.StartDate).ToList();

            // The list is sorted by StartDate descending, so the first match is the latest change
            // in the window. The loop returns on that match, and earlier changes in the same
            // window are ignored.
            foreach (CompanyCurrency cpc in cc2)
            {
                if (cpc.ChangeLC == true && cpc.Implemented == true && cpc.StartDate != null && cpc.StartDate.Value.Date >= startDate.Value.Date && cpc.StartDate.Value.Date <= taxPeriod.EndDate.Date)
                {
                    changeLC = true;
                    companyCurrency = cpc;
                    // The previous currency is taken from the company's full list, not the
                    // filtered one. That way it can come from before startDate.
                    prevCompanyCurrency = GetLastChangeLCDivisionCurrencyBeforeDate(cc, cpc.StartDate.Value);

                    return Tuple.Create(changeLC, companyCurrency, prevCompanyCurrency);
                }
            }

            // With no change in the window, the current currency comes from getCompanyCurrency
            // over all of the company's currencies.
            return Tuple.Create(changeLC, getCompanyCurrency(cc), prevCompanyCurrency);
        }
#endif
        #endregion
        #region Methods: Select-TaxPeriod
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<TaxPeriod> FetchTaxPeriodByID(IRenveFenDbContext db, int taxPeriodId)
        {
            return await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
        }

#if NOT_YET_COMPILING // FetchTaxPeriodByCode: 'DatabaseSelector' has no 'SelectTaxPeriodByCode' (a TaxPeriod has no code in this model); nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<TaxPeriod> FetchTaxPeriodByCode(IRenveFenDbContext db, string taxPeriodCode)
        {
            return await DatabaseSelector.SelectTaxPeriodByCode(db, taxPeriodCode);
        }
#endif

#if NOT_YET_COMPILING // FetchTaxPeriodDuration: 'DatabaseSelector' has no 'SelectTaxPeriodByCode' (a TaxPeriod has no code in this model); nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<int> FetchTaxPeriodDuration(IRenveFenDbContext db, string taxPeriodCode)
        {
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriodByCode(db, taxPeriodCode);

            // This is the difference between the dates, not an inclusive count, and the cast drops
            // any part day. 1 January to 31 March in a non-leap year gives 89, not 90. A code that
            // finds no period fails here.
            return (int)(taxPeriod.EndDate - taxPeriod.StartDate).TotalDays;
        }
#endif

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TaxPeriod>> FetchTaxPeriodsForCompanyBeforeDate(IRenveFenDbContext db, int companyId, DateTime endDate)
        {
            // Migration: async.
            Company company = await DatabaseSelector.SelectCompany(db, companyId);

            // For a disposed company, periods ending after the disposal date are dropped before
            // the endDate cut.
            var taxPeriods = DatabaseSelector.SelectAllTaxPeriods(db)
                .Where(tp => company.DisposalDate == null || tp.EndDate.Date <= company.DisposalDate.Value.Date)
                .ToList();

            // The comparison is strict, so a period ending on endDate itself is excluded.
            return taxPeriods.Where(p => p.EndDate.Date < endDate.Date).ToList();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TaxPeriod>> FetchTaxPeriodsForCompanyAfterDate(IRenveFenDbContext db, TaxPeriod taxPeriod)
        {
            // Only periods that start strictly after the given period's end date are returned. An
            // adjacent period that starts on that same end date is left out.
            return DatabaseSelector.SelectAllTaxPeriods(db).Where(p => p.StartDate.Date > taxPeriod.EndDate.Date).ToList();
        }

#if NOT_YET_COMPILING // FetchCompanyTaxPeriodsWithLocalCurrencies: DatabaseSelector.SelectCompanyCurrencies(db), SelectCurrenciesByTaxPeriods, FetchCompanyTaxPeriodsByDates and Company.FunctionalCurrencyID exist nowhere; nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TaxPeriod>> FetchCompanyTaxPeriodsWithLocalCurrencies(IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
        {
            List<TaxPeriod> taxPeriods = await DatabaseSelector.SelectTaxPeriodsByCompany(db, companyID);

            // Migration: ToArray because it is async.
            CompanyCurrency[] divisionCurrencies = (await DatabaseSelector.SelectCompanyCurrencies(db)).ToArray();

            // Candidate currency changes are taken for companyID only. The
            // start-date bounds compare against startDate and endDate including any time part.
            var divCurs = divisionCurrencies.Where(cc => cc.Company.CompanyID == companyID && cc.ChangeLC == true && cc.Implemented == true && cc.StartDate != null && cc.StartDate.Value.Date >= startDate && cc.StartDate.Value.Date <= endDate).ToList();

            // The first change whose trimmed periods carry a currency other than that company's
            // functional currency decides the result. Later changes are not looked at.
            foreach (CompanyCurrency dc in divCurs)
            {

                var curTaxPeriods = taxPeriods.Where(tp => tp.EndDate.Date <= endDate.Date).ToList();

                if (dc.ChangeLC == true && dc.Implemented == true && dc.StartDate != null && dc.StartDate.Value.Date >= startDate && dc.StartDate.Value.Date <= endDate)

                    curTaxPeriods = curTaxPeriods.Where(tp => tp.StartDate.Date >= dc.StartDate.Value.Date).ToList();

                var localCurrencies = await DatabaseSelector.SelectCurrenciesByTaxPeriods(db, curTaxPeriods);

                // The company's functional currency is removed, so only periods that still have
                // another local currency lead to a return.
                localCurrencies.RemoveAll(c => c.CurrencyID == dc.Company.FunctionalCurrencyID);

                if (localCurrencies.Count > 0)
                    return curTaxPeriods;
            };

            // With no qualifying change, the result is the plain date-range lookup for the
            // company.
            return await FetchCompanyTaxPeriodsByDates(db, companyID, startDate, endDate);
        }
#endif

#if NOT_YET_COMPILING // FetchCompanyCurrencyForDate: Company.GroupCurrencyID/DangerousDate, CompanyCurrency.DangerousDate/CompanyDivisionFrom/CompanyDivisionTo and DatabaseSelector.SelectCompanyCurrencies(db) exist nowhere; nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<CompanyCurrency> FetchCompanyCurrencyForDate(IRenveFenDbContext db, int companyId, DateTime dateTime)
        {
            Company company = await DatabaseSelector.SelectCompanyByID(db, companyId);

            // A company that is a division on this date by the dangerous-date check gets a
            // currency built in memory. It uses the group currency and the company's ID as
            // CompanyCurrencyID, and nothing is stored.
            if (company.IsCompanyDivisionUsingDangerousDateCheck(dateTime))
            {
                return new CompanyCurrency()
                {
                    Company = company,
                    CompanyCurrencyID = company.CompanyID,
                    CurrencyID = company.GroupCurrencyID,
                    DangerousDate = company.DangerousDate,
                };
            }

            // Migration: ToArray because it is async.
            CompanyCurrency[] companyCurrencies = (await DatabaseSelector.SelectCompanyCurrencies(db)).ToArray();

            // The first choice is a currency that started on or before the date and whose division
            // end is still open or lies after the date.
            CompanyCurrency companyCurrency1 = companyCurrencies.FirstOrDefault(c => c.Company.CompanyID == companyId && c.StartDate != null && c.StartDate.Value.Date <= dateTime.Date && (c.CompanyDivisionTo == null || (c.CompanyDivisionTo != null && c.CompanyDivisionTo.Value.Date > dateTime.Date)));
            // The fallback is a currency whose division ends exactly on the date, so the last day
            // of a division still finds a currency.
            CompanyCurrency companyCurrency2 = companyCurrencies.FirstOrDefault(c => c.Company.CompanyID == companyId && c.StartDate != null && c.StartDate.Value.Date <= dateTime.Date && (c.CompanyDivisionTo != null && c.CompanyDivisionTo.Value.Date == dateTime.Date));

            // This is true when the currency started on or before the date, its division bounds
            // differ, and its division end is open or lies after the date.
            Boolean IsDateInDivisonToCompanyCurrencyPeriod(CompanyCurrency companyCurrency, DateTime startDate)
            {
                return (companyCurrency.StartDate != null && companyCurrency.StartDate.Value.Date <= startDate.Date) && (companyCurrency.CompanyDivisionFrom != companyCurrency.CompanyDivisionTo && (companyCurrency.CompanyDivisionTo == null || companyCurrency.CompanyDivisionTo.Value.Date > startDate.Date));
            }

            CompanyCurrency companyCurrency = null;
            if (companyCurrency1 != null)
                companyCurrency = companyCurrency1;
            else if (companyCurrency2 != null)
                companyCurrency = companyCurrency2;

            // A company with no currency starting by this date gets null, not the group currency.
            if (companyCurrency == null)
                return null;

            var taxPeriods = await DatabaseSelector.SelectTaxPeriods(db);
            TaxPeriod taxPeriod = taxPeriods.FirstOrDefault(t => t.StartDate.Date <= dateTime.Date && t.EndDate.Date >= dateTime.Date);

            // A date outside every tax period returns the matched currency without any of the
            // checks below.
            if (taxPeriod == null)
                return companyCurrency;

            // This finds the tax period that contains the currency's division end date.
            TaxPeriod divisionTaxPeriod = taxPeriods.FirstOrDefault(t => companyCurrency.CompanyDivisionTo != null && t.StartDate.Date <= companyCurrency.CompanyDivisionTo.Value.Date && t.EndDate.Date >= companyCurrency.CompanyDivisionTo.Value.Date);
            List<TaxPeriod> filteredTaxPeriods = null;

            // A missing division period or one coded "NULL" widens the range to every period up to the current
            // one. Otherwise the range starts at the division period.
            if (divisionTaxPeriod == null || divisionTaxPeriod.TaxPeriodCode.Equals("NULL"))
                filteredTaxPeriods = taxPeriods.Where(t => t.EndDate.Date <= taxPeriod.EndDate.Date).ToList();
            else
                filteredTaxPeriods = taxPeriods.Where(t => t.EndDate.Date >= divisionTaxPeriod.EndDate.Date && t.EndDate.Date <= taxPeriod.EndDate.Date).ToList();

            // When the division bounds differ, the result prefers any currency still running over
            // the date and skips the finished-period check.
            if (companyCurrency.CompanyDivisionFrom != companyCurrency.CompanyDivisionTo)
            {
                CompanyCurrency lastCompanyCurrency = companyCurrencies.FirstOrDefault(c => c.Company.CompanyID == companyId && c.StartDate != null && IsDateInDivisonToCompanyCurrencyPeriod(c, dateTime));
                if (lastCompanyCurrency != null)
                    return lastCompanyCurrency;
                else
                    return companyCurrency;
            }

            if (!company.IsCompanyDivisionCurrencyPeriodFinished(companyCurrency, companyCurrencies, filteredTaxPeriods, dateTime))
                return companyCurrency;

            // Once the period is finished, this returns the first currency flagged ChangeLC that
            // started by the date. If there is none, it falls back to the group currency.
            CompanyCurrency lastChangeLCCurrency = companyCurrencies.FirstOrDefault(c => c.Company.CompanyID == companyId && c.ChangeLC == true && c.StartDate != null && c.StartDate.Value.Date <= dateTime.Date);
            if (lastChangeLCCurrency != null)
                return lastChangeLCCurrency;

            CompanyCurrency groupCurrency = new CompanyCurrency()
            {
                Company = company,
                CompanyCurrencyID = company.CompanyID,
                CurrencyID = company.GroupCurrencyID,
                DangerousDate = company.DangerousDate,
            };
            return groupCurrency;
        }
#endif

        public static async Task<List<TaxPeriod>> FetchTaxPeriodsForDateInterval(IRenveFenDbContext db, DateTime startDate, DateTime endDate)
        {
            // Only periods lying fully inside the interval are returned. A period that straddles
            // either boundary is excluded.
            return DatabaseSelector.SelectAllTaxPeriods(db).Where(tp => tp.StartDate.Date >= startDate.Date && tp.EndDate.Date <= endDate.Date).ToList();
        }

        #endregion
        #region Methods: Select-TRY  
        /// <summary>
        /// For a disposed company, a year that starts after the disposal date is treated as not
        /// found and null is returned.
        /// </summary>
        public static async Task<TRYear> FetchTRYear(IRenveFenDbContext db, int trYearID, Company company)
        {
            if (company.DisposalDate == null)
            {
                return DatabaseSelector.SelectAllTRYears(db).FirstOrDefault(x => x.TRYearID == trYearID);
            }

            // Migration: ToArray because it is async.
            TRYear[] tryears = DatabaseSelector.SelectAllTRYears(db).ToArray();
            return tryears.Where(x => x.TRYearID == trYearID)
                          .FirstOrDefault(txry => txry.StartDate.Date <= company.DisposalDate.Value.Date);
        }

#if NOT_YET_COMPILING // FetchTRYearForTaxPeriod: 'TaxPeriod' has no 'CompanyID' (a tax period hangs off a TaxYear in this model); nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<TRYear> FetchTRYearForTaxPeriod(IRenveFenDbContext db, TaxPeriod taxPeriod)
        {
            Company company = await DatabaseSelector.SelectCompanyByID(db, taxPeriod.CompanyID);

            List<TRYear> tryearList = (await FetchTaxYearList(db))
                .Where(x => x.StartDate.Date <= taxPeriod.StartDate.Date && x.EndDate.Date >= taxPeriod.EndDate.Date)
                .Where(txry => (company.DisposalDate == null || (txry.StartDate.Date <= company.DisposalDate.Value.Date)))
                .ToList();

            // Among years that fully cover the period, the one with the latest start wins. With
            // none, the result is null.
            return tryearList.Any() ? tryearList.OrderBy(x => x.StartDate).Last() : null;
        }
#endif

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TRYear>> FetchTaxYearList(IRenveFenDbContext db)
        {
            // Every consumer of this list relies on it being ordered by start date.
            return DatabaseSelector.SelectAllTRYears(db).OrderBy(x => x.StartDate).ToList();            
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TRYear>> FetchTRYearsForCompany(IRenveFenDbContext db, int companyID)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyID);

            if (company.DisposalDate == null)
            {
                return (await FetchTaxYearList(db)).Where(x => x.CompanyID == companyID).ToList();
            }

            // For a disposed company, years starting after the disposal date are left out. A year
            // that straddles the disposal date is kept.
            return (await FetchTaxYearList(db)).Where(x => x.CompanyID == companyID)
                                               .Where(txry => txry.StartDate.Date <= company.DisposalDate.Value.Date)
                                               .ToList();
        }

#if NOT_YET_COMPILING // FetchTRYearsForClosedTaxPeriodYears: 'TRYear' has no 'TRYearCode', and FetchTRYearForTaxPeriod stays out; nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TRYear>> FetchTRYearsForClosedTaxPeriodYears(IRenveFenDbContext db, IList<TaxPeriod> closedPeriods, int correspondingTaxYearID)
        {
            List<TRYear> closedTaxYears = new List<TRYear>();

            // A correspondingTaxYearID of 0 skips the loop and yields an empty list.
            if (correspondingTaxYearID != 0)
            {
                foreach (TaxPeriod closedPeriod in closedPeriods)
                {
                    TRYear taxYear = await FetchTRYearForTaxPeriod(db, closedPeriod);

                    // The corresponding year itself and any repeated year code are skipped.
                    // Periods with no covering year are ignored.
                    if (taxYear != null && taxYear.TRYearID != correspondingTaxYearID && !closedTaxYears.Exists(y => y.TRYearCode == taxYear.TRYearCode))
                        closedTaxYears.Add(taxYear);
                }
            }

            int intTrYearComparer(TRYear x, TRYear y)
            {
                return x.TRYearCode.CompareTo(y.TRYearCode);
            }

            // The result is sorted by TRYearCode using its CompareTo, not by date.
            return closedTaxYears.Select(y => y).OrderBy(y => y, Comparer<TRYear>.Create(intTrYearComparer)).ToList();
        }
#endif

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TRYear>> FetchTRYearsForCompanyBetweenDates(IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyID);

            // A year is kept if it starts on or after startDate, or straddles it, and also ends by
            // endDate. For startDate 1 July, a calendar year ending 31 December is kept only when
            // endDate is 31 December or later.
            return DatabaseSelector.SelectTRYearsByCompany(db, companyID)
                .Where(txry => (company.DisposalDate == null || txry.StartDate.Date <= company.DisposalDate.Value.Date))
                .Where(txry => txry.StartDate.Date >= startDate || (txry.StartDate.Date <= startDate  && txry.EndDate.Date >= startDate))
                .Where(txry => txry.EndDate.Date <= endDate)
                .OrderBy(y => y.EndDate)
                .ToList();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TRYear>> FetchTRYearsForCompanyLastAndLastLastYear(IRenveFenDbContext db, int companyID)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyID);

            var taxYears = DatabaseSelector.SelectTRYearsByCompany(db, companyID);

            // Only years that have already ended by today count, with the most recent end first.
            var validTaxYears = taxYears.Where(x => company.DisposalDate == null || x.StartDate.Date <= company.DisposalDate.Value.Date)
                                        .Where(x => x.EndDate.Date <= DateTime.Now.Date)
                                        .OrderByDescending(x => x.EndDate)
                                        .ToList();

            // lastTRYear2 date precondition makes sense if it has data to process. IsLastYearClosed flag means that year is closed,
            // in that moment actual fiscal is not closed, so we continue process data for actual fiscal year if its calendar year end date
            // is lesser than today.
            // We check: count(taxYears) > 1, not isLastTRYear2Closed.
            TRYear lastTRYear1 = validTaxYears.FirstOrDefault();  // LastYearClosed
            // When validTaxYears is empty, FirstOrDefault never runs the predicate. The read of
            // lastTRYear1 inside it is only reached when a first year exists.
            TRYear lastTRYear2 = validTaxYears.FirstOrDefault(x => x.TRYearID != lastTRYear1.TRYearID && (x.EndDate.Date <= DateTime.Now.Date));

            List<TRYear> validTRyears = new List<TRYear>();

            // At most two years are returned, most recent first. The list is empty when no year
            // has ended yet.
            if (lastTRYear1 == null)
                return validTRyears;

            validTRyears.Add(lastTRYear1);

            if(lastTRYear2 !=null)
                validTRyears.Add(lastTRYear2);

            return validTRyears;
        }

#if NOT_YET_COMPILING // FetchTRYearsForCompanyBetweenDatesNoDisposal: 'TaxPeriod' has no 'IsOpen' nor 'TRYearID'; nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<List<TRYear>> FetchTRYearsForCompanyBetweenDatesNoDisposal(IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate, bool includeOpenPeriods = false, bool includeActualTaxPeriod = false)
        {
            // Disposal is ignored here. The date bounds match the disposal-aware overload: the
            // year starts in or straddles startDate and ends by endDate.
            var txyList = (await DatabaseSelector.SelectTRYears(db, companyID))
                .Where(txry => txry.StartDate.Date >= startDate || (txry.StartDate.Date <= startDate && txry.EndDate.Date >= startDate))
                .Where(txry => txry.EndDate.Date <= endDate)
                .OrderBy(y => y.EndDate)
                .ToList();

            var taxPeriods = (await DatabaseSelector.SelectTaxPeriods(db))
                .Where(txp => txyList.Any(txy => txy.TRYearID == txp.TRYearID));

            // Closed periods always pass. Open periods pass when includeOpenPeriods is set, or
            // when includeActualTaxPeriod is set and today falls inside them.
            Func<TaxPeriod, bool> taxPeriodFilter = txp => (includeOpenPeriods || !txp.IsOpen)
                || (includeActualTaxPeriod && (txp.StartDate.Date <= DateTime.Now.Date) &&  (DateTime.Now.Date <= txp.EndDate.Date));

            var taxPeriodIDList = taxPeriods.Where(taxPeriodFilter)
                .Select(x => x.TaxPeriodID)
                .ToList();

            // A year is returned only if at least one of its periods passes the filter. Years with
            // no periods at all are dropped.
            var txyIDList = taxPeriods.Where(txp => taxPeriodIDList.Contains(txp.TaxPeriodID))
                .Select(txp => txp.TRYearID)
                .Distinct()
                .ToList();

            return txyList.Where(txy => txyIDList.Contains(txy.TRYearID)).ToList();
        }
#endif

        #endregion
        #region Methods: Select -Class Users
        #endregion
        #region Methods: Select - ProvTaxYear - Class ProvTaxYear
        #endregion
        #region Methods: Select-Company        


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<bool> IsCompanyDivision(IRenveFenDbContext db, int companyId, TaxPeriod taxPeriod)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyId);

            // The three overloads differ only in what the company's division test is asked about.
            return company.IsCompanyDivision(taxPeriod);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<bool> IsCompanyDivision(IRenveFenDbContext db, int companyId, TRYear trYear)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyId);

            return company.IsCompanyDivision(trYear);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<bool> IsCompanyDivision(IRenveFenDbContext db, int companyId, ProvTaxYear provTaxYear)
        {
            Company company = await DatabaseSelector.SelectCompany(db, companyId);

            return company.IsCompanyDivision(provTaxYear);
        }

        #endregion
        #region Methods: Select-Calculations
#if NOT_YET_COMPILING // FetchCalcParams: CalcParam, CacheHelper and DatabaseSelector.SelectCalcParams are declared nowhere
        public static async Task<List<CalcParam>> FetchCalcParams(IRenveFenDbContext db, int calcHeaderID)
        {

            return await CacheHelper.RetrieveOrLoadAsync(
                _handles[typeof(CalcParam)], 
                calcHeaderID,
                async () => await DatabaseSelector.SelectCalcParams(db, calcHeaderID));
        }
#endif
        #endregion
        #region Methods: Select-Provisions

#if NOT_YET_COMPILING // FetchProvHeader: 'FetchHelper' has no 'SelectProvHeaderByID' (a list), and ProvHeader has no TaxYear, IsCalculation nor CompanyID; nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<ProvHeader> FetchProvHeader(IRenveFenDbContext db, int provHeaderId, int forCompanyId)
        {
            // Migration: async.
            var provHeaders = await FetchHelper.SelectProvHeaderByID(db, provHeaderId);
            var provHeader = provHeaders.FirstOrDefault();
            if (provHeader == null)
                return null;

            // The division test uses the tax year of the first header with this ID.
            var isCompanyDivision = await FetchHelper.IsCompanyDivision(db, forCompanyId, provHeader.TaxYear);
            // A division must match forCompanyId. Otherwise the first calculation header is taken.
            // With no calculation header, the result is null.
            return provHeaders.FirstOrDefault(x => x.IsCalculation && (!isCompanyDivision || (isCompanyDivision && x.CompanyID == forCompanyId)));
        }
#endif

#if NOT_YET_COMPILING // SelectProvisionWithPaymentDate: no SelectProvHeader(db, companyID, taxYearCode, taxPeriodCode), and ProvHeader has no TaxYearCode nor TaxPeriodCode; nothing calls it
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ProvHeader SelectProvisionWithPaymentDate(IRenveFenDbContext db, ProvHeader header, int companyID, DateTime minDate, DateTime maxDate)
        {
            ProvHeader headerCalculated = null;

            // minDate and maxDate do not affect the result. Only the company, tax year code and
            // period code are used for the match.
            ProvHeader prov = SelectProvHeader(db, companyID, header.TaxYearCode, header.TaxPeriodCode);
            if (prov != null)
                headerCalculated = prov;

            return headerCalculated;
        }
#endif

        #endregion
        #region Methods: Select-ITLHeaders
        #endregion
        #region Methods: SELECT-ITL Attribute Groups
        #endregion
        #region Methods: SELECT-TaxPeriodAttribute Groups
        #endregion
        #region Methods: Select-ITLOBHeaders
        #endregion
        #region Methods: SELECT-RTL Attribute Groups
        #endregion
        #region Methods: Select-RTLHeaders
        #endregion
        #region Methods: Select-RTLOBHeaders
        #endregion
        #region Methods: Select-BalanceGroups
        #endregion
        #region Methods: Select - Accounts
        #endregion
        #region Methods: Select-Commons
        #endregion
        #region Calculation Templates
        #endregion
        #region Select--CalcHeader---
        #endregion
        #region Select - ProvHeaders
        #endregion
        #region Select - TRYears

        #endregion
        #region Select - RTC
        #endregion
        #region Select - TRRTC
        #endregion
        #region Select - TPCalc
        #endregion
        #region Select - OrigAmount
        #endregion
        #region Select - TaxProvInspection Classes

#if NOT_YET_COMPILING // FetchTaxProvInspectionRTLByReference: TaxProvInspectionRTL and FetchHelper.SelectTaxProvInspectionsRTL are declared nowhere
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<TaxProvInspectionRTL> FetchTaxProvInspectionRTLByReference(IRenveFenDbContext db, string referenceType, string referenceCode)
        {
            // Migration: async
            var taxProvInspections = await FetchHelper.SelectTaxProvInspectionsRTL(db);
            // The match is exact and case-sensitive through Equals. A record with a null
            // ReferenceType is not handled here.
            return taxProvInspections.FirstOrDefault(t => t.ReferenceType.Equals(referenceType) && t.ReferenceCode.Equals(referenceCode));
        }
#endif

#if NOT_YET_COMPILING // FetchMaxTenYearsAmortGlosaVersion: TaxProvInspectionRTL, ReferenceTypeTaxProvInspection and SelectTaxProvInspectionsRTL are declared nowhere
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<int> FetchMaxTenYearsAmortGlosaVersion(IRenveFenDbContext db, int companyId)
        {
            IEnumerable<TaxProvInspectionRTL> rtls = (await FetchHelper.SelectTaxProvInspectionsRTL(db));
            rtls = rtls.Where(c => c.ReferenceType == ReferenceTypeTaxProvInspection.PastFiscalYears.GetName());
           
            // BusinessLogic fix for discrepancies between 10 year amortizations (CompanyID=0) but not available by CompanyID in some cases.
            int[] companiesWithSameGroup = Array.Empty<int>();

            // Records with CompanyID 0 count for every company. companiesWithSameGroup is empty,
            // so it adds nothing for now.
            rtls = rtls.Where(c => c.CompanyID == companyId || c.CompanyID == 0 || companiesWithSameGroup.Contains(c.CompanyID));

            // Max over an empty sequence of int throws InvalidOperationException. At least one
            // matching record is required.
            var glosaVersion = rtls.Max(r => r.Version);
            return glosaVersion;
        }
#endif

#if NOT_YET_COMPILING // FetchMaxTenYearsAmortGlosaVersionForDate: SelectTaxProvInspectionsRTLOB and ReferenceTypeTaxProvInspection are declared nowhere
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async Task<int> FetchMaxTenYearsAmortGlosaVersionForDate(IRenveFenDbContext db, int companyId, DateTime dateTime)
        {
            var rtlOB = (await FetchHelper.SelectTaxProvInspectionsRTLOB(db)).Where(ro => ro.ReferenceType == ReferenceTypeTaxProvInspection.PastFiscalYears.GetName() && ro.IsRejection);
            // maleadDate is the latest object date among rejected past-fiscal-year records.
            var maleadDate = rtlOB.Max(rtlob => rtlob.DateObject);

            // The full version lookup runs when there is no such date, or when the latest
            // rejection comes after dateTime. Otherwise the result is 0.
            if (maleadDate == null || dateTime == null || DateTime.Compare((DateTime)maleadDate, (DateTime)dateTime) > 0)
            {
                return await FetchHelper.FetchMaxTenYearsAmortGlosaVersion(db, companyId);
            }

            return 0;

        }
#endif
        #endregion
        #region Select - Tax Councils

        #endregion

        #endregion
    }
}
