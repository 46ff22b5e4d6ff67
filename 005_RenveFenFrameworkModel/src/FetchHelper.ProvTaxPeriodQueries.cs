using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns the headers of every period in the year, ordered by period start date; an
        /// unknown year gives an empty list.
        /// </summary>
        public static List<ProvHeader> TrackProvHeadersForProvTaxYear(this IRenveFenDbContext db, int provTaxYearID)
        {
            return (from ph in db.ProvHeader
                    join ptp in db.ProvTaxPeriod on ph.ProvTaxPeriodID equals ptp.ProvTaxPeriodID
                    where ptp.ProvTaxYearID == provTaxYearID
                    orderby ptp.StartDate
                    select ph).ToList();
        }

        /// <summary>
        /// Filters through the header's period navigation, so line modes whose header has no period
        /// are never returned.
        /// </summary>
        public static List<ProvRTCLineMode> SelectProvRTCLineModesForProvTaxYear(this IRenveFenDbContext db, int provTaxYearID)
        {
            return (from prtclm in db.ProvRTCLineMode
                    where prtclm.ProvHeader.ProvTaxPeriod.ProvTaxYearID == provTaxYearID
                    select prtclm).ToList();
        }

        public static List<ProvRTCLineMode> TrackProvRTCLineModesForProvTaxYear(this IRenveFenDbContext db, int provTaxYearID)
        {
            return (from prtclm in db.ProvRTCLineMode
                    where prtclm.ProvHeader.ProvTaxPeriod.ProvTaxYearID == provTaxYearID
                    select prtclm).ToList();
        }

        public static ProvTaxPeriod SelectProvTaxPeriodPreviousByProvTaxPeriod(this IRenveFenDbContext db, int provTaxPeriodID)
        {
            // Throws if the period or its year cannot be found, since their properties are read
            // with no null check.
            var provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provTaxPeriodID);
            var provTaxYear = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
            // The neighbour is searched across the whole company by start date, so the result can
            // lie in another tax year. No neighbour yields a new, empty ProvTaxPeriod rather than
            // null.
            return db.Database.SqlQuery<ProvTaxPeriod>(PROVTAXPERIODS_SELECT_PREV_BY_PROVTAXPERIOD,
                provTaxYear.CompanyID,
                provTaxPeriod.StartDate).FirstOrDefault() ?? new ProvTaxPeriod();
        }

        public static ProvTaxPeriod SelectProvTaxPeriodNextByProvTaxPeriod(this IRenveFenDbContext db, int provTaxPeriodID)
        {
            var provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provTaxPeriodID);
            var provTaxYear = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
            return db.Database.SqlQuery<ProvTaxPeriod>(PROVTAXPERIODS_SELECT_NEXT_BY_PROVTAXPERIOD,
                provTaxYear.CompanyID,
                provTaxPeriod.StartDate).FirstOrDefault() ?? new ProvTaxPeriod();
        }

        /// <summary>
        /// Tries the first period whose display date falls after endDate, then falls back to the
        /// nearest period ending before it; returns an empty ProvTaxPeriod when the company has
        /// neither.
        /// </summary>
        public static ProvTaxPeriod SelectProvTaxPeriodForCompanyNearestByEndDate(this IRenveFenDbContext db,
            int companyID,
            DateTime endDate)
        {
            var taxPeriod = db.Database.SqlQuery<ProvTaxPeriod>(
                PROVTAXPERIOD_SELECT_CLOSEST_AFTER_BY_DISPLAYDATE,
                companyID,
                endDate).FirstOrDefault();
            // A match after the date wins even if a period before it ends closer to endDate.
            if (taxPeriod != null)
                return taxPeriod;

            taxPeriod = db.Database.SqlQuery<ProvTaxPeriod>(
                PROVTAXPERIOD_SELECT_CLOSEST_BEFORE_BY_ENDDATE,
                companyID,
                endDate).FirstOrDefault();
            return taxPeriod ?? new ProvTaxPeriod();
        }

        public static ProvTaxPeriod SelectProvTaxPeriodLatestForCompanyByState(this IRenveFenDbContext db,
            int companyId, int calculationStateId)
        {
            return db.Database.SqlQuery<ProvTaxPeriod>(PROVTAXPERIOD_SELECT_LATEST_BY_COMPANY_AND_CALCULATIONSTATE,
                companyId, calculationStateId).FirstOrDefault() ?? new ProvTaxPeriod();
        }

        public static ProvTaxPeriod SelectProvTaxPeriodLatestForCompany(this IRenveFenDbContext db, int companyId)
        {
            // Latest means highest DisplayDate, not StartDate or EndDate; with no periods the
            // result is an empty ProvTaxPeriod.
            return (from x in db.ProvTaxPeriod
                    where x.ProvTaxYear.CompanyID == companyId
                    orderby x.DisplayDate descending
                    select x).FirstOrDefault() ?? new ProvTaxPeriod();
        }

#if OTHER_VERSION // other version of SelectReferenceCodeByTypeAndCode (its body is written for the other entity set); the copy built is the one in FetchHelper.RTLOpeningBalanceAndTRYearsForGroup.cs
        public static async Task<ReferenceCode> SelectReferenceCodeByTypeAndCode(this IRenveFenDbContext db,
            string referenceType, string referenceCode)
        {
            // Both keys must match exactly; a miss returns a new ReferenceCode, never null.
            return await db.ReferenceCode
                .Where(x => x.Key_ReferenceType == referenceType
                            && x.Key_ReferenceCode == referenceCode)
                .FirstOrDefaultAsync() ?? new ReferenceCode();
        }
#endif
    }
}
