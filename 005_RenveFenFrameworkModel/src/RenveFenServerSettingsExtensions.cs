/*
 * Decides whether a company counts as a division at a period's end date, using a classifier built
 * from the database's company division effective info and kept in static state shared by all
 * callers. LoadCompanyDivisionClassifiersFromDatabase must run before any IsCompanyDivision
 * overload, because the lookups read the cached classifier directly. Each public overload passes
 * its period's end date to one private check, which records the answer on the company.
 */
using System;
using RenveFen.Core.API.Diagnostics;
using System.Data.Entity.Validation;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Framework.Model
{
    public static class RenveFenServerSettingsExtensions
    {
        /// <summary>
        /// Built once when the class initializes and reused by every check to write
        /// IsDivisionLastCheck.
        /// </summary>
        private static readonly Action<Company, bool?> IsDivisionLastCheckSetAccessor
            = MethodInvokerFactory.CreatePropertySetter<Company, bool?>(nameof(Company.IsDivisionLastCheck));

        public static void LoadCompanyDivisionClassifiersFromDatabase(IRenveFenDbContext db)
        {
            // Reload is skipped while the expiry is still ahead; a load at 10:00 serves calls
            // until 10:05, and the first call at or after 10:05 reads the table again.
            if (_companyDivisionClassifierCacheExpiry.HasValue &&
                _companyDivisionClassifierCacheExpiry.Value > DateTime.Now)
            {
                return;
            }

            CompanyDivisionClassifierCache = new CompanyDivisionClassifier(
                db.CompanyDivisionEffectiveInfo.ToList());
            var now = DateTime.Now;
            _companyDivisionClassifierCacheExpiry = now.AddMinutes(5);
        }

        /// <summary>
        /// Null until the first load, so the first call always reads the database.
        /// </summary>
        private static DateTime? _companyDivisionClassifierCacheExpiry;
        public static CompanyDivisionClassifier CompanyDivisionClassifierCache { get; private set; }

        private static bool IsCompanyDivision(
            Company company,
            DateTime endDate)
        {
            bool isDivision;

            var checkResult = CompanyDivisionClassifierCache.IsDivision(
                company.CompanyID,
                endDate);

            // When the classifier returns null, the company's stored IsDivision flag decides, and
            // that value is also saved as IsDivisionLastCheck.
            isDivision = checkResult ?? company.IsDivision;
            IsDivisionLastCheckSetAccessor(company, isDivision);
            return checkResult ?? company.IsDivision;
        }

        /// <summary>
        /// Each overload checks at the EndDate of its period object, so the period must not be
        /// null.
        /// </summary>
        public static bool IsCompanyDivision(this Company company, TaxPeriod taxPeriod)
        {
            bool isDivision;

            isDivision = IsCompanyDivision(company, taxPeriod.EndDate);
            return isDivision;
        }

        public static bool IsCompanyDivision(this Company company, Entities.ProvTaxYear provTaxYear)
        {
            bool isDivision;

            isDivision = IsCompanyDivision(company, provTaxYear.EndDate);
            return isDivision;
        }

        public static bool IsCompanyDivision(this Company company, Data.ProvTaxYear provTaxYear)
        {
            bool isDivision;

            isDivision = IsCompanyDivision(company, provTaxYear.EndDate);
            return isDivision;
        }

        public static bool IsCompanyDivision(this Company company, Entities.TRYear trYear)
        {
            bool isDivision;

            isDivision = IsCompanyDivision(company, trYear.EndDate);
            return isDivision;
        }

        public static bool IsCompanyDivision(this Company company, Data.TRYear trYear)
        {
            bool isDivision;

            isDivision = IsCompanyDivision(company, trYear.EndDate);
            return isDivision;
        }

        [Obsolete]
        public static bool IsCompanyDivisionUsingDangerousDateCheck(this Company company, DateTime endDate)
        {
            bool isDivision;

            isDivision = IsCompanyDivision(company, endDate);
            return isDivision;
        }
    }
}
